/*
 * Shared static helpers for a Unity IMGUI client. They reset session-wide singletons after a
 * disconnect or closed session, and build flat-coloured textures and GUIStyles. They also keep a
 * lazily loaded check-mark texture, trim strings, store first-launch and demo flags in
 * PlayerPrefs, compute the screen diagonal and convert Base64. GUIBox, GUIButton and GUIImage
 * build their style or texture on the first draw and reuse it afterwards, so the arguments of that
 * first call fix the look of each instance. RectRef places child rectangles at fractional offsets
 * inside a parent rectangle, with per-role shrink factors. TweenGroupMover plays one or two tweens
 * backwards and hands them to an updater.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Assets.Teacher.scripts;
using Assets.Server;
using Assets;
using Assets.Student;
using Assets.common;
using Assets.common.draw;
using AssemblyCSharp;

namespace Assets.common
{
/// <summary>
/// Holds only static members, so every field below, public or private, is process-wide state shared
/// by all callers.
/// </summary>
public class GlobalManager
{
	//========================================================================================
	// All Managers reset
	//========================================================================================
	private static bool m_firstFullLoginStateReceived = false;

    /// <summary>
    /// Does nothing unless a disconnect window scene is pending or the login error is
    /// KEY_CLOSED_ERROR or CLOSE_SESSION; in those cases it tears down session state, kills the
    /// singleton instances and marks login as not successful.
    /// </summary>
    public static void ResetAllManagersIfNeeded()
    {
        if ( presentation.loadDisconnectWindowScene == true ||
            Login.bLoginError == LoginError.KEY_CLOSED_ERROR ||
            Login.bLoginError == LoginError.CLOSE_SESSION )
        {
            // Only CLOSE_SESSION is cleared back to NO_ERROR; KEY_CLOSED_ERROR stays set, so a
            // later call still meets the entry condition and resets again.
            if( Login.bLoginError == LoginError.CLOSE_SESSION )
            {
                Login.bLoginError = LoginError.NO_ERROR;
            }
            Login.bLoginSuccess = false;

            MessagesQueue.GetInstance().Reset();
            Translate.Instance.Reset();
            presentation.Reset();
            SlideLoaderStudent.Reset();

            SlideManager.Instance.Reset();
            TextureBuilder.Instance.Reset();
            PreloadSlideHandler.Instance.Clear();
            PreviewSlideManager.Instance.Reset();

            PresentationIdGenerator.Instance.ResetPresentationID();
            presentationLeftPanel.Reset();

            // Guarded by Created, so the reset only clears an existing question handler instead of
            // going through Instance when Created is false.
            if( QuestionStateHandler.Created )
            {
                QuestionStateHandler.Instance.Clear();
            }
            BinaryStateManager.KillInstance();

            ResultKeeper.Instance.Clear();

            // Both flags go back to false, so code that checks them after the next login sees them
            // unset again.
            FirstFullLoginStateReceived = false;
            FirstAbortedQuestionReceived = false;

            Participator.KillInstanceIfNeeded(TestsSession.TYPE_RESET);
            ResLoader.KillInstanceIfNeeded();

            // The static participator reference is dropped after its instance is killed, so
            // nothing keeps pointing at the old session's object.
            Login.participator = null;

            CTimer.GetInstance().StopTimer();

            // Every left-panel tool flag is switched off, so no tool is left active when a new
            // session starts.
            presentationLeftPanel.bActPointer   = false;
            presentationLeftPanel.bActPen       = false;
            presentationLeftPanel.bActRating    = false;
            presentationLeftPanel.bActQuestion  = false;
            presentationLeftPanel.bActHelp      = false;
            presentationLeftPanel.bActMoney     = false;
            presentationLeftPanel.bActClear     = false;

            presentation.bTrialOver = false;
        }
    }

    //========================================================================================
    // Colors comparison
    //========================================================================================
    public static bool CompareColors( ref Color32 aCol1, ref Color32 aCol2 )
	{
		// Compares all four byte channels for exact equality with no tolerance; the ref parameters
		// are only read, never written.
		if( (aCol1.r != aCol2.r) || (aCol1.g != aCol2.g) || (aCol1.b != aCol2.b) || (aCol1.a != aCol2.a) )
			return false;
		return true;
	}

	/// <summary>
	/// Same channel-by-channel test as the ref overload, taking both colours by value.
	/// </summary>
	public static bool CompareColors( Color32 aCol1, Color32 aCol2 )
	{
		if( (aCol1.r != aCol2.r) || (aCol1.g != aCol2.g) || (aCol1.b != aCol2.b) || (aCol1.a != aCol2.a) )
			return false;
		return true;
	}

	//========================================================================================
	// Static entrances
	//========================================================================================
	public static bool FirstAbortedQuestionReceived
	{
		get { return m_firstAbortedQuestionReceived; }
		set { m_firstAbortedQuestionReceived = value; }
	}

	public static bool FirstFullLoginStateReceived
	{
		get { return m_firstFullLoginStateReceived; }
		set { m_firstFullLoginStateReceived = value; }
	}

	//========================================================================================
	// Colored texture builder
	//========================================================================================
	public static Texture2D MakeTex( int width, int height, Color32 col )
	{
		Color32[] pix = new Color32[width * height];

		for(int i = 0; i < pix.Length; ++i)
		{
			pix[i] = col;
		}

		Texture2D result = new Texture2D(width, height);
		result.SetPixels32(pix);
		result.Apply();

		return result;
	}

	/// <summary>
	/// Draws the outline as four 1-pixel lines: top, bottom, left and right. For rect
	/// (10,20,100,50) they run (10,20)-(110,20), (10,70)-(111,70), (10,20)-(10,70) and
	/// (110,20)-(110,70); the bottom line extends one pixel further right.
	/// </summary>
	public static void DrawBox( Rect aBoxRect, Color32 aColor )
	{
		Vector2 linePos = new Vector2( aBoxRect.x, aBoxRect.y);
		Vector2 lineEx = new Vector2( aBoxRect.x + aBoxRect.width, aBoxRect.y );
		Assets.common.draw.Drawing.DrawLineSimple( linePos, lineEx, aColor, 1 );
		
		linePos = new Vector2( aBoxRect.x, aBoxRect.y + aBoxRect.height);
		lineEx = new Vector2( aBoxRect.x + aBoxRect.width + 1, aBoxRect.y + aBoxRect.height);
		Assets.common.draw.Drawing.DrawLineSimple( linePos, lineEx, aColor, 1 );
		
		linePos = new Vector2( aBoxRect.x, aBoxRect.y );
		lineEx = new Vector2( aBoxRect.x, aBoxRect.y + aBoxRect.height );
		Assets.common.draw.Drawing.DrawLineSimple( linePos, lineEx, aColor, 1 );
		
		linePos = new Vector2( aBoxRect.x + aBoxRect.width, aBoxRect.y );
		lineEx = new Vector2( aBoxRect.x + aBoxRect.width, aBoxRect.y + aBoxRect.height );
		Assets.common.draw.Drawing.DrawLineSimple( linePos, lineEx, aColor, 1 );

	}

	/// <summary>
	/// Copies the current skin's label style, gives it a fully transparent 2x2 background, and
	/// applies font, alignment and text colour; ScaledStyle then applies the font size as the last
	/// step.
	/// </summary>
	public static GUIStyle CreateLabelStyle( Font aFont, int aFontSize, Color32 aTextColor, TextAnchor anAnchor, ScaleCoordinates aScale )
	{
		GUIStyle labelStyle = new GUIStyle( GUI.skin.label );
		labelStyle.normal.background = MakeTex( 2, 2, new Color32(0x00, 0x00, 0x00, 0x00) );

		labelStyle.font = aFont;
		{
			labelStyle.fontStyle = FontStyle.Normal;
			labelStyle.alignment = anAnchor;

			labelStyle.normal.textColor = new Color32 ( aTextColor.r, aTextColor.g, aTextColor.b, aTextColor.a );
		}
		aScale.ScaledStyle( labelStyle, aFontSize );

		return labelStyle;
	}

	/// <summary>
	/// Copies the skin's text field style; both the normal and focused states get an opaque white
	/// 2x2 background and the given text colour, and every other state's background is cleared.
	/// </summary>
	public static GUIStyle CreateTextFieldStyle( Font aFont, int aFontSize, Color32 aTextColor, TextAnchor anAnchor, ScaleCoordinates aScale )
	{
		GUIStyle textFieldStyle = new GUIStyle( GUI.skin.textField );
		textFieldStyle.normal.background = MakeTex( 2, 2, new Color32(0xFF, 0xFF, 0xFF, 0xFF) );

		textFieldStyle.font = aFont;
		{
			textFieldStyle.fontStyle = FontStyle.Normal;
			textFieldStyle.alignment = anAnchor;

			textFieldStyle.normal.textColor = new Color32 ( aTextColor.r, aTextColor.g, aTextColor.b, aTextColor.a );

			textFieldStyle.hover.background = null;
			textFieldStyle.active.background = null;

			textFieldStyle.focused.background = MakeTex( 2, 2, new Color32(0xFF, 0xFF, 0xFF, 0xFF) );
			textFieldStyle.focused.textColor = new Color32 ( aTextColor.r, aTextColor.g, aTextColor.b, aTextColor.a );

			textFieldStyle.onNormal.background = null;
			textFieldStyle.onActive.background = null;
			textFieldStyle.onHover.background = null;
			textFieldStyle.onFocused.background = null;
		}
		aScale.ScaledStyle( textFieldStyle, aFontSize );

		return textFieldStyle;
	}

	/// <summary>
	/// Copies the skin's box style and uses the given texture, unchanged, as its normal background.
	/// </summary>
	public static GUIStyle CreateBoxTextureStyle( Texture2D aTexture )
	{
		GUIStyle boxStyle = new GUIStyle( GUI.skin.box );
		boxStyle.normal.background = aTexture;

		return boxStyle;
	}

	/// <summary>
	/// Builds a new 2x2 solid texture of the colour on each call and uses it as the box background.
	/// </summary>
	public static GUIStyle CreateBoxColorStyle( Color32 aColor )
	{
		GUIStyle boxStyle = new GUIStyle( GUI.skin.box );
		boxStyle.normal.background = MakeTex( 2, 2, aColor);

		return boxStyle;
	}

	/// <summary>
	/// Copies the skin's window style with the background of every state, normal and on-states, set
	/// to null.
	/// </summary>
	public static GUIStyle CreateWindowStyle()
	{
		GUIStyle boxStyle = new GUIStyle( GUI.skin.window );
		boxStyle.normal.background = null;

		boxStyle.hover.background = null;
		boxStyle.active.background = null;
		boxStyle.focused.background = null;

		boxStyle.onNormal.background = null;
		boxStyle.onActive.background = null;
		boxStyle.onHover.background = null;
		boxStyle.onFocused.background = null;
		
		return boxStyle;
	}

	/// <summary>
	/// Only the normal state keeps a texture. A null font keeps the skin's font, and a null border
	/// becomes a zero RectOffset. Scaling runs only when aScale is non-null and aFontSize is
	/// positive, so the texture-only overload, which passes null and 0, never scales.
	/// </summary>
	public static GUIStyle CreateButtonStyle( Font aFont, int aFontSize, Color32 aTextColor, Texture2D aTexture, TextAnchor anAnchor, ScaleCoordinates aScale, RectOffset aBorder )
	{
		GUIStyle buttonStyle = new GUIStyle( GUI.skin.button );
		buttonStyle.normal.background = aTexture;

		buttonStyle.hover.background = null;
		buttonStyle.active.background = null;
		buttonStyle.focused.background = null;

		buttonStyle.onNormal.background = null;
		buttonStyle.onActive.background = null;
		buttonStyle.onHover.background = null;
		buttonStyle.onFocused.background = null;

		if( aFont != null )
		{
			buttonStyle.font = aFont;
		}

					{
						buttonStyle.fontStyle = FontStyle.Normal;
						buttonStyle.normal.textColor = aTextColor;
						buttonStyle.alignment = anAnchor;
					}

					if( aBorder != null )
					{
						buttonStyle.border = aBorder;
					}
					else
					{
						buttonStyle.border = new RectOffset(0, 0, 0, 0);
					}

		if( aScale != null && aFontSize > 0 )
		{
			aScale.ScaledStyle( buttonStyle, aFontSize );
		}

		return buttonStyle;
	}

	/// <summary>
	/// Texture-only button: no font, black text, centred, no scaling, with the given border.
	/// </summary>
	public static GUIStyle CreateButtonStyle( Texture2D aTexture, RectOffset aBorder )
	{
		return CreateButtonStyle( null, 0, new Color(0, 0, 0), aTexture, TextAnchor.MiddleCenter, null, aBorder );
	}

	/// <summary>
	/// Passes a null border, which the main overload turns into a zero border.
	/// </summary>
	public static GUIStyle CreateButtonStyle( Font aFont, int aFontSize, Color32 aTextColor, Texture2D aTexture, TextAnchor anAnchor, ScaleCoordinates aScale )
	{
		return CreateButtonStyle( aFont, aFontSize, aTextColor, aTexture, anAnchor, aScale, null );
	}

	//========================================================================================
	// Labels & GUI from project
	//========================================================================================
	public static void LoadCheckMarkTexture()
	{
		Texture2D tmpTexture = null;
		
		// The three-argument Color constructor sets alpha to 1, so only opaque white matches.
		Color whiteColor = new Color( 1f, 1f, 1f );
		if( m_checkMarkTexture == null )
		{
			tmpTexture = Resources.Load<Texture2D>("common/img/checkmrk");
			m_checkMarkWidth = tmpTexture.width;
			m_checkMarkHeight = tmpTexture.height;
			
			m_checkMarkTexture = new Texture2DForMultiThread( m_checkMarkWidth, m_checkMarkHeight );
			for(int i=0; i < m_checkMarkWidth; i++)
			{
				for(int j=0; j < m_checkMarkHeight; j++)
				{
					if( tmpTexture.GetPixel(i,j) == whiteColor )
					{
						m_checkMarkTexture.SetPixel( i, j, whiteColor);
					}
				}
			}
			
		}
		
	}

	/// <summary>
	/// Loads the texture on first use, then returns the cached instance.
	/// </summary>
	public static Texture2DForMultiThread GetCheckMarkTexture()
	{
		if( m_checkMarkTexture == null )
		{
			LoadCheckMarkTexture();
		}
		return m_checkMarkTexture;
	}

	/// <summary>
	/// A width of 0 means nothing is loaded yet, so this triggers the load; the height getter below
	/// works the same way.
	/// </summary>
	public static int GetCheckMarkTextureWidth()
	{
		if( m_checkMarkWidth == 0 )
		{
			LoadCheckMarkTexture();
		}
		return m_checkMarkWidth;
	}

	public static int GetCheckMarkTextureHeight()
	{
		if( m_checkMarkHeight == 0 )
		{
			LoadCheckMarkTexture();
		}
		return m_checkMarkHeight;
	}

	//---------------------------------
	// Make string inscribed with "..."
	// if it's longer than specified length
	public static string InscribeString(string aText, int aLen)
	{
		string insString = aText;
		insString = insString.Replace( "\n", string.Empty );
		insString = insString.Replace( "\r", string.Empty );
		insString = insString.Replace( "\t", string.Empty );
		if( (insString.Length > aLen) )
		{
			insString = insString.Substring( 0, aLen - 3 ) + "...";
		}
		
		return insString;
	}

	// Define and update whether it's first application launched or not
	public static void SetFirstStartApp( bool aValue )
	{
		m_firstStartAppForSwitch = aValue;
		if( aValue == true )
		{
			m_firstStartApp = aValue;
		}
	}

	public static bool IsFirstStartAppForSwitch()
	{
		return m_firstStartAppForSwitch;
	}

	/// <summary>
	/// Returns true while the "firstStart" preference is missing or 0; once it is non-zero, the
	/// answer falls back to the in-memory flag.
	/// </summary>
	public static bool IsFirstStartApp()
	{
		int firstStart = PlayerPrefs.GetInt( "firstStart", 0 );
		if( firstStart == 0 )
		{
			return true;
		}
		
		return m_firstStartApp;
	}

	/// <summary>
	/// Stored as 1 or 0 in PlayerPrefs; any stored value other than 1 reads as false. The setter
	/// calls Save at once so the value persists right away.
	/// </summary>
	public static bool DemoPPTNow
	{
		get { return (PlayerPrefs.GetInt( "teacherLastPresentIsDemo", 0 ) == 1); }
		set { if( value == true )
				PlayerPrefs.SetInt( "teacherLastPresentIsDemo", 1 );
			else
				PlayerPrefs.SetInt( "teacherLastPresentIsDemo", 0 );
	
			PlayerPrefs.Save();
		}
	}
	
	// - Inch - /////////////////////////////////
	public static float CalculateDiagonal()
	{
		if( Screen.dpi == 0 )
		{
			return 0;
		}

		m_diagonalInInch = Mathf.Sqrt( Mathf.Pow( Screen.width / Screen.dpi, 2 ) +
		                                      Mathf.Pow( Screen.height / Screen.dpi, 2 ) );
		Debug.Log( "diagonalInInch = "+m_diagonalInInch );
		Debug.Log( "Screen.dpi = "+Screen.dpi );
		return m_diagonalInInch;
	}

	/// <summary>
	/// Returns the last value stored by CalculateDiagonal, or 0 if it never computed one.
	/// </summary>
	public static float GetDiagonal()
	{
		return m_diagonalInInch;
	}

	/// <summary>
	/// Encodes the UTF-8 bytes of the text; any exception, including one from null input, is logged
	/// and an empty string is returned.
	/// </summary>
	public static string Base64Encode( string plainText )
	{
		string encodedText = string.Empty;
		try
		{
			encodedText = Convert.ToBase64String( System.Text.Encoding.UTF8.GetBytes( plainText ) );
		}
		catch (Exception e)
		{
			Debug.Log(e.ToString());
		}
		return encodedText;
	}

	/// <summary>
	/// Malformed Base64 throws inside the try and yields an empty string, so callers cannot tell a
	/// failed decode from an empty payload.
	/// </summary>
	public static string Base64Decode( string base64EncodedData )
	{
		string decodedText = string.Empty;
		try
		{
			decodedText = System.Text.Encoding.UTF8.GetString( Convert.FromBase64String( base64EncodedData ) );
		}
		catch (Exception e)
		{
			Debug.Log(e.ToString());
		}
		return decodedText;
	}

	//========================================================================================
	// Proxy fields
	//========================================================================================
	public static bool isProxyEnabled = false;
	public static Assets.Server.ProxyConnectController.ProxyInfo proxyInfo;


	public static bool isNeedLoad = false; // for example: loading from server part; for FileNotFound exceptions, deleting empty files
	public static bool isNeedSaveTrialTime = false; // correct saving trial time after buying
	public static int trialTime = 0;
	public static int trialTimeMax = 0;
	//======================
	
	//========================================================================================
	// Private fields
	//========================================================================================
	private static bool m_firstAbortedQuestionReceived = false;

	private static bool m_firstStartAppForSwitch = false;
	private static bool m_firstStartApp = false;
	private static float m_diagonalInInch;
	private static Texture2DForMultiThread m_checkMarkTexture;

	private static int m_checkMarkWidth;
	private static int m_checkMarkHeight;
}

/// <summary>
/// Has no access modifier, so it is internal. The codes are plain int constants rather than enums,
/// and every group starts at 0.
/// </summary>
class GlobalConsts
{
	public const string APP_COMPLEX_NAME = "Lecture Racing";

	// Error codes
	public const int ERROR_NO_ERROR = 0;
	public const int ERROR_CANNOT_WRITE_FILE = 1;
	public const int ERROR_CANNOT_READ_FILE = 2;
	public const int ERROR_EXCEPTION_WRITE_FILE = 3;

	// Platform codes
	public const int IOS_DEVICE = 0;
	public const int ANDROID_DEVICE = 1;
	public const int MAC_DEVICE = 2;
	public const int WIN_DEVICE = 3;
	public const int LINUX_DEVICE = 4;
	public const int WEB_DEVICE = 5;
	public const int WIN8_DEVICE = 6;
	public const int WIN8PHONE_DEVICE = 7;

	// Application types
	public const int TEACHER_APP = 0;
	public const int STUDENT_APP = 1;
	public const int PROJECTOR_APP = 2;

	//protocol type
	public const int PT_HTTP = 0;
	public const int PT_HTTPS = 1;
	public const int PT_SOCKS4 = 2;
	public const int PT_SOCKS5 = 3;

	public const bool IS_LIGHT = false;
	
}



/// <summary>
/// The style is created on the first draw and kept. Later calls ignore new colour, border or
/// texture arguments, and whichever overload runs first decides the look for both.
/// </summary>
public class GUIBox
{
	public GUIBox()
	{
	}

	public void DrawBox( Rect aRect, Color32 aColor )
	{
		if( m_boxStyle == null )
		{
			m_boxStyle = GlobalManager.CreateBoxColorStyle( aColor );
		}
		// Empty content means the box draws only its background.
		GUI.Box( aRect, string.Empty, m_boxStyle );
	}

	public void DrawBox( Rect aRect, RectOffset aBorder, string aTextureSrc )
	{
		if( m_boxStyle == null )
		{
			m_boxStyle = GlobalManager.CreateBoxTextureStyle( Resources.Load<Texture2D>(aTextureSrc) );
			m_boxStyle.border = aBorder;
		}
		GUI.Box( aRect, string.Empty, m_boxStyle );
	}

	private GUIStyle m_boxStyle;
}

/// <summary>
/// Reports a click only once per press. m_pressedButton blocks repeated true results while
/// GUI.Button keeps returning true, and it clears on the first false.
/// </summary>
public class GUIButton
{
	public GUIButton()
	{
	}
	
	/// <summary>
	/// Builds the style from the resource on the first call and then delegates; the null texture
	/// passed on is ignored because the style already exists by then.
	/// </summary>
	public bool DrawButton( Rect aRect, string aTexturePath )
	{
		if( m_btnStyle == null )
		{
			m_btnStyle = GlobalManager.CreateButtonStyle( Resources.Load<Texture2D>( aTexturePath ), new RectOffset( 0, 0, 0, 0 ) );
		}

		return DrawButton( aRect, (Texture2D)null );
	}

	public bool DrawButton( Rect aRect, Texture2D aTexture )
	{
		bool result = false;

		if( m_btnStyle == null )
		{
			m_btnStyle = GlobalManager.CreateButtonStyle( aTexture, new RectOffset( 0, 0, 0, 0 ) );
		}

		if( GUI.Button( aRect, string.Empty, m_btnStyle ) )
		{
			if( m_pressedButton == false )
				result = true;

			m_pressedButton = true;
		}
		else
		{
			m_pressedButton = false;
		}

		return result;
	}

	/// <summary>
	/// Uses the caller's style instead of the cached one, but shares the same press flag with the
	/// other overloads of this instance.
	/// </summary>
	public bool DrawButton( Rect aRect, string aText, GUIStyle aStyle )
	{
		bool result = false;
		
		if( GUI.Button( aRect, aText, aStyle ) )
		{
			if( m_pressedButton == false )
				result = true;
			
			m_pressedButton = true;
		}
		else
		{
			m_pressedButton = false;
		}
		
		return result;
	}


	private bool m_pressedButton;
	private GUIStyle m_btnStyle;
}

/// <summary>
/// Caches one texture per instance; both DrawImage overloads return false whatever happens.
/// </summary>
public class GUIImage
{
	public GUIImage()
	{
	}

	public GUIImage( string aTexturePath )
	{
		m_imgTexture = Resources.Load<Texture2D>( aTexturePath );
	}

	public bool DrawImage( Rect aRect, string aTexturePath )
	{
		bool result = false;
		
		if( m_imgTexture == null )
		{
			m_imgTexture = Resources.Load<Texture2D>( aTexturePath );
		}		
		GUI.DrawTexture( aRect, m_imgTexture );
		
		return result;
	}

	/// <summary>
	/// Builds a 1x1 texture on first use; DrawTexture stretches it over the whole rect.
	/// </summary>
	public bool DrawImage( Rect aRect, Color32 aTextureColor )
	{
		bool result = false;
		
		if( m_imgTexture == null )
		{
			m_imgTexture = GlobalManager.MakeTex( 1, 1, aTextureColor );
		}		
		GUI.DrawTexture( aRect, m_imgTexture );
		
		return result;
	}


	private Texture2D m_imgTexture;
}

/// <summary>
/// Wraps a Rect struct in a class so methods such as GetPressBigHand can write into a caller's
/// rectangle. The alpha scales shrink the usable height, and for students also the width, before
/// fractions are applied.
/// </summary>
public class RectRef
{
	public Rect rect;
	public Vector2 scale = new Vector2(1f, 1f);

	/// <summary>
	/// Layout type codes compared in GetRectInCenter and GetPressBigHand; any other value skips
	/// every branch and keeps the plain placement.
	/// </summary>
	public static int TEACHER_RECT = 1;
	public static int STUDENT_RECT = 2;
	public static int PROJECTOR_RECT = 3;

	private float m_teacherAlphaScale = 0.736f;
	private float m_studentAlphaScaleX = 0.926f;
	private float m_studentAlphaScaleY = 0.483f;

	public RectRef()
	{

	}

	/// <summary>
	/// Rect is a struct, so assigning it copies; scale gets a new Vector2 so the copy stays
	/// independent.
	/// </summary>
	public RectRef Copy()
	{
		RectRef result = new RectRef();
		result.rect = this.rect;
		result.scale = new Vector2( this.scale.x, this.scale.y );
		return result;
	}

	/// <summary>
	/// With phone rect (0,0,400,800): x = 60, y = 800*0.18*0.736 = 105.984, width = 112, height =
	/// 800*0.28*0.736 = 164.864.
	/// </summary>
	public RectRef GetLocalRectForSelectedZone( Rect aPhoneRect )
	{
		RectRef selectedZoneRect = new RectRef();

		selectedZoneRect.rect.x =  aPhoneRect.x + aPhoneRect.width * 0.15f;
		selectedZoneRect.rect.y = aPhoneRect.y + aPhoneRect.height * 0.18f * m_teacherAlphaScale;
		selectedZoneRect.rect.width = aPhoneRect.width * 0.28f;
		selectedZoneRect.rect.height = aPhoneRect.height * 0.28f * m_teacherAlphaScale;

		return selectedZoneRect;
	}
	
	/// <summary>
	/// Returns three hand positions that all share the hand's size. Each entry is a fresh Copy, so
	/// changing the next position does not also change the entry already added.
	/// </summary>
	public List <RectRef> GetLocalAnimationPos( RectRef aPhoneRect, RectRef aHandRect)
	{
		List <RectRef> animationPos = new List <RectRef>();
		
		RectRef animationPosOne = new RectRef();
		animationPosOne.rect.x = aPhoneRect.rect.x + aPhoneRect.rect.width * 0.16f;
		animationPosOne.rect.y = aPhoneRect.rect.y + aPhoneRect.rect.height * 0.30f * m_teacherAlphaScale;
		animationPosOne.rect.width = aHandRect.rect.width;
		animationPosOne.rect.height = aHandRect.rect.height;
		
		animationPos.Add(animationPosOne);
		
		RectRef animationPosTwo = animationPosOne.Copy();
		animationPosTwo.rect.x = aPhoneRect.rect.x + aPhoneRect.rect.width * 0.40f;
		animationPosTwo.rect.y = aPhoneRect.rect.y + aPhoneRect.rect.height * 0.15f * m_teacherAlphaScale;
		animationPos.Add(animationPosTwo);
		
		animationPosTwo = animationPosTwo.Copy();
		animationPosTwo.rect.x = aPhoneRect.rect.x + aPhoneRect.rect.width * 0.35f;
		animationPosTwo.rect.y = aPhoneRect.rect.y + aPhoneRect.rect.height * 0.35f * m_teacherAlphaScale;
		animationPos.Add(animationPosTwo);
		
		return animationPos;
	}

	/// <summary>
	/// Places the hand at 8% of the width and half the teacher-shrunk height, keeping the hand's
	/// size.
	/// </summary>
	public RectRef GetLocalRectForBeginQuiz(RectRef aRect, RectRef aHandRect)
	{
		RectRef result = new RectRef();

		result.rect.x = aRect.rect.x + aRect.rect.width * 0.08f;
		result.rect.y = aRect.rect.y + aRect.rect.height / 2 * m_teacherAlphaScale;
		result.rect.width = aHandRect.rect.width;
		result.rect.height = aHandRect.rect.height;

		return result;
	}

	/// <summary>
	/// Places the hand at 20% of the width and 25% of the teacher-shrunk height, keeping the hand's
	/// size.
	/// </summary>
	public RectRef GetLocalRectForLoadPresent(RectRef aRect, RectRef aHandRect)
	{
		RectRef result = new RectRef();
		
		result.rect.x = aRect.rect.x + aRect.rect.width * 0.2f;
		result.rect.y = aRect.rect.y + aRect.rect.height * 0.25f * m_teacherAlphaScale;
		result.rect.width = aHandRect.rect.width;
		result.rect.height = aHandRect.rect.height;
		
		return result;
	}

	/// <summary>
	/// Students 1 and 4 share the 0.15 row, 2 uses 0.35 and 3 uses 0.55; other numbers leave y at
	/// 0. With phone (0,0,200,400) and student 2, y = 400*0.35*0.483 = 67.62. The size is aRect's
	/// size times this instance's scale.
	/// </summary>
	public RectRef GetLocalRectForAnswerImg( RectRef aRect, Rect aPhoneRect, uint aStudentNum )
	{
		RectRef answerImgRect = new RectRef();
		
		answerImgRect.rect.x = aPhoneRect.x + aPhoneRect.width * 0.15f;
		if( aStudentNum == 1 || aStudentNum == 4 )
		{
			answerImgRect.rect.y = aPhoneRect.y + aPhoneRect.height * 0.15f * m_studentAlphaScaleY;
		}
		else if( aStudentNum == 2 )
		{
			answerImgRect.rect.y = aPhoneRect.y + aPhoneRect.height * 0.35f * m_studentAlphaScaleY;
		}
		else if( aStudentNum == 3 )
		{
			answerImgRect.rect.y = aPhoneRect.y + aPhoneRect.height * 0.55f * m_studentAlphaScaleY;
		}
		answerImgRect.rect.width = aRect.rect.width * scale.x;
		answerImgRect.rect.height = aRect.rect.height * scale.y;
		
		return answerImgRect;
	}

	/// <summary>
	/// Students get both offsets shrunk by their alpha scales; otherwise the hand sits at 20% of
	/// the width and half of the full height.
	/// </summary>
	public RectRef GetLocalRectForAnswerHand( RectRef aRect, RectRef aHandRect, bool anIsStudent )
	{
		RectRef localRect = new RectRef();
		
		if( anIsStudent == true )
		{
			localRect.rect.x = aRect.rect.x + aRect.rect.width * 0.15f * m_studentAlphaScaleX;
			localRect.rect.y = aRect.rect.y + aRect.rect.height * 0.20f * m_studentAlphaScaleY;
		}
		else
		{
			localRect.rect.x = aRect.rect.x + aRect.rect.width * 0.2f;
			localRect.rect.y = aRect.rect.y + aRect.rect.height / 2;
		}
		localRect.rect.width = aHandRect.rect.width;
		localRect.rect.height = aHandRect.rect.height;
		
		return localRect;
	}

	/// <summary>
	/// Centres aRect inside this.rect after shrinking the area for the type. With this
	/// (0,0,1000,800), aRect 100x50 and TEACHER_RECT, x = 450 and y = 800*0.736/2 - 25 = 269.4; the
	/// projector type uses fixed 0.751 and 0.832 factors.
	/// </summary>
	public RectRef GetRectInCenter( RectRef aRect, int aType )
	{
		RectRef positionRect = new RectRef();

		positionRect.rect.x = this.rect.x + this.rect.width / 2 - aRect.rect.width / 2;
		positionRect.rect.y = this.rect.y + this.rect.height / 2 - aRect.rect.height / 2;

		if( aType == TEACHER_RECT )
		{
			positionRect.rect.y = this.rect.y + this.rect.height * m_teacherAlphaScale / 2 - aRect.rect.height / 2;
		}
		else if( aType == PROJECTOR_RECT )
		{
			positionRect.rect.x = this.rect.x + this.rect.width * 0.751f / 2 - aRect.rect.width / 2;
			positionRect.rect.y = this.rect.y + this.rect.height * 0.832f / 2 - aRect.rect.height / 2;
		}
		else if( aType == STUDENT_RECT )
		{
			positionRect.rect.x = this.rect.x + this.rect.width * m_studentAlphaScaleX / 2 - aRect.rect.width / 2;
			positionRect.rect.y = this.rect.y + this.rect.height *m_studentAlphaScaleY / 2 - aRect.rect.height / 2;
		}

		positionRect.rect.width = aRect.rect.width;
		positionRect.rect.height = aRect.rect.height;

		return positionRect;
	}

	/// <summary>
	/// Centres inside aInsideRect, offset by this.rect's origin. There is no projector branch, so
	/// PROJECTOR_RECT gets the unshrunk centre.
	/// </summary>
	public RectRef GetRectInCenter( RectRef aRect, RectRef aInsideRect, int aType )
	{
		RectRef positionRect = new RectRef();
		
		positionRect.rect.x = this.rect.x + aInsideRect.rect.x + aInsideRect.rect.width / 2 - aRect.rect.width / 2;
		positionRect.rect.y = this.rect.y + aInsideRect.rect.y + aInsideRect.rect.height / 2 - aRect.rect.height / 2;
		
		if( aType == TEACHER_RECT )
		{
			positionRect.rect.y = this.rect.y + aInsideRect.rect.y + aInsideRect.rect.height / 2 * m_teacherAlphaScale - aRect.rect.height / 2;
		}
		else if( aType == STUDENT_RECT )
		{
			positionRect.rect.x = this.rect.x + aInsideRect.rect.x + aInsideRect.rect.width / 2 * m_studentAlphaScaleX - aRect.rect.width / 2;
			positionRect.rect.y = this.rect.y + aInsideRect.rect.y + aInsideRect.rect.height / 2 * m_studentAlphaScaleY - aRect.rect.height / 2;
		}
		
		positionRect.rect.width = aRect.rect.width;
		positionRect.rect.height = aRect.rect.height;
		
		return positionRect;
	}

	/// <summary>
	/// Writes only x and y into the given rect, leaving its size unchanged.
	/// </summary>
	public void GetPressBigHandLocal( RectRef aRect )
	{
		aRect.rect.x = this.rect.x + this.rect.width * 0.5f;
		aRect.rect.y = this.rect.y + this.rect.height * 0.7f * m_teacherAlphaScale;
	}

	/// <summary>
	/// Puts the point at 50% width and 70% height of this rect, scaled by the parent's scale and
	/// offset by the parent's origin; the teacher and student types apply their shrink factors on
	/// top.
	/// </summary>
	public void GetPressBigHand( RectRef aParentRect, RectRef aRect, int aType )
	{
		aRect.rect.x = this.rect.x + this.rect.width * aParentRect.scale.x * 0.5f + aParentRect.rect.x;
		aRect.rect.y = this.rect.y + this.rect.height * aParentRect.scale.y * 0.7f + aParentRect.rect.y;

		if( aType == TEACHER_RECT )
		{
			aRect.rect.y = this.rect.y + this.rect.height * aParentRect.scale.y * 0.7f * m_teacherAlphaScale + aParentRect.rect.y;
		}
		else if( aType == STUDENT_RECT )
		{
			aRect.rect.x = this.rect.x + this.rect.width * aParentRect.scale.x * 0.5f * m_studentAlphaScaleX + aParentRect.rect.x;
			aRect.rect.y = this.rect.y + this.rect.height * aParentRect.scale.y * 0.7f * m_studentAlphaScaleY + aParentRect.rect.y;
		}
	}
}

/// <summary>
/// Holds a group tween and an optional background tween; the one-argument constructor leaves the
/// background null.
/// </summary>
public class TweenGroupMover
{
    private CTween m_tweenGroup = null;
    private CTween m_tweenBackground = null;

    public TweenGroupMover (CTween aTweenGroup, CTween aTweenBackground)
    {
        m_tweenGroup = aTweenGroup;
        m_tweenBackground = aTweenBackground;
    }

    public TweenGroupMover( CTween aTweenGroup )
    {
        m_tweenGroup = aTweenGroup;
    }

    /// <summary>
    /// Reverses the group tween and registers it with the updater; the background tween gets the
    /// same treatment only when it is present.
    /// </summary>
    public void PlayTweensBack (CTweenUpdater aTweenUpdater)
    {
        m_tweenGroup.PlayBack();		
        aTweenUpdater.AddTween( m_tweenGroup );

        if( m_tweenBackground != null )
        {
            m_tweenBackground.PlayBack();
            aTweenUpdater.AddTween( m_tweenBackground );
        }
    }
}
}
