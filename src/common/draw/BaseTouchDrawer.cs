/*
 * Turns mouse input over a slide area into drawing records and shows them on a GUITexture. Each
 * frame, Update calls HandlePaintTouch. It maps the mouse position to 0..1 coordinates inside the
 * slide, allowing for the slide offset and zoom. It then adds down, move, point or up records to
 * the shared DrawHandler. After that, the TextureDrawer is asked to update the texture.
 * InitTextureAndTarget builds the texture and the drawer. It runs again whenever DrawSizeShared
 * reports a new inscribed rect, so the texture always follows the current draw area size.
 */
using System;
using UnityEngine;

namespace Assets.common.draw {
    public class BaseTouchDrawer : BaseTouch {
        /// <summary>
        /// Set true when a line starts on mouse down; move records clear it, and disabling the
        /// drawer clears it.
        /// </summary>
        protected bool m_isNewTap = true;
        /// <summary>
        /// True from the mouse down that starts a line until its release; while it is set, every
        /// frame adds a move record.
        /// </summary>
        protected bool m_tappedNow = false;
        protected bool bEnabled = true;
        protected DrawHandler m_drawHandler = new DrawHandler();
        protected Texture2D m_drawingTexture;
        protected TextureDrawer m_drawingTarget;
        protected int m_textureWidth;
        protected int m_textureHeight;
        /// <summary>
        /// Shown by HideTexture in place of the drawing texture, so hiding keeps the drawn texture
        /// intact for ShowTexture.
        /// </summary>
        protected Texture m_empty = new Texture();
        public System.Action<BaseTouchDrawer> TouchUp;

        /// <summary>
        /// Chooses how HandlePaintTouch records input: FIGURE_LINE records down, move and up
        /// records, while FIGURE_POINT records a single point per click.
        /// </summary>
        protected byte figureType = DrawInfo.FIGURE_LINE;

        /// <summary>
        /// Kept in bottom-up screen pixels, the same space as Input.mousePosition, so clicks on a
        /// button do not start a figure.
        /// </summary>
        Rect m_ignoreRect = new Rect(0, 0, 0, 0);
        const float IGNORE_BUTTON_MARGIN_DIFFERENCE = 0.1f;
        /// <summary>
        /// Counts the point records added since the last ClearAll.
        /// </summary>
        int numOfPoint;

        public Rect DrawedRect {
            get { return m_drawingTarget.DrawedBounds; } 
        }

        public void SetColor(Color32 aClolor) {
            m_drawHandler.SetColor(aClolor);
        }

		/// <summary>
		/// Subscribes early, so a resize reported before the texture exists still builds it;
		/// OnDestroy removes the handler.
		/// </summary>
		protected virtual void Awake() {

            DrawSizeShared.Instance.evOnChangeInscribeRect += OnChangeInscribeRect;
        }

        public void HideTexture() {
            gameObject.GetComponent<GUITexture>().texture = m_empty;
        }

       public void ShowTexture() {
            gameObject.GetComponent<GUITexture>().texture = m_drawingTexture;
        }

		protected virtual void OnDestroy()
		{
			DrawSizeShared.Instance.evOnChangeInscribeRect -= OnChangeInscribeRect;
		}

        public void OnChangeInscribeRect(object sender, System.EventArgs e ) {
            InitTextureAndTarget();
        }

        protected void InitTextureAndTarget() {
			int widthDrawSize = DrawSizeShared.Instance.GetWidth();
			int heightDrawSize = DrawSizeShared.Instance.GetHeight();
			// The texture resolution is the draw area scaled by SCALE_TEXTURE_DRAW_KOEF, while
			// pixelInset below keeps the unscaled size, so the GUITexture stretches the texture
			// over the area.
			m_textureWidth = Mathf.FloorToInt( DrawSizeShared.Instance.GetWidth() * TextureDrawer.SCALE_TEXTURE_DRAW_KOEF );
			m_textureHeight = Mathf.FloorToInt( DrawSizeShared.Instance.GetHeight() * TextureDrawer.SCALE_TEXTURE_DRAW_KOEF );
			// The texture of an earlier size is freed; the drawer is given the new one below.
			if (m_drawingTexture != null)
				Destroy(m_drawingTexture);
			m_drawingTexture = new Texture2D(m_textureWidth, m_textureHeight, TextureFormat.RGBA32 , false );	
			gameObject.GetComponent<GUITexture>().texture = m_drawingTexture;
			int xDrawSize = DrawSizeShared.Instance.GetX();
			int yDrawSize = DrawSizeShared.Instance.GetY();
			GUITexture c = gameObject.GetComponent<GUITexture>();
		    c.pixelInset = new Rect( xDrawSize, yDrawSize, widthDrawSize, heightDrawSize );
			if (m_drawingTarget == null)
            {
            	m_drawingTarget = new TextureDrawer(m_drawHandler, m_drawingTexture, false ); 
            }
            else
            {
            	// The existing drawer keeps its DrawHandler; it is pointed at the new texture,
            	// blanked, updated and uploaded with Apply.
            	m_drawingTarget.SetTexture( m_drawingTexture, false );    
            	m_drawingTarget.ClearTexture();
            	m_drawingTarget.UpdateDrawingTexture();
            	m_drawingTexture.Apply();
            }
        }
	
	    public virtual void Update () 
	    {
            // The presentation panel flag lets one pass run even while the drawer is disabled; it
            // is reset only when the texture is visible, so a hidden drawer leaves it set.
            if (bEnabled || Assets.Teacher.scripts.presentationLeftPanel.bActClear) {
                if (gameObject.GetComponent<GUITexture>().enabled) {
                    Assets.Teacher.scripts.presentationLeftPanel.bActClear = false;
                    HandlePaintTouch();
                    if (m_drawingTarget != null) {
                        m_drawingTarget.UpdateDrawingTexture();
                    }
                }                
            }
	    
	    }

        public void SetEnabled( bool aEnabled ) {
            bEnabled = aEnabled;
            if (!bEnabled) {
                m_isNewTap = false;
                m_tappedNow = false;
            }
        }

        public bool SetVisible(bool aVisible)
        {
            // Returns true only when the visibility actually changed.
            var res = gameObject.GetComponent<GUITexture>().enabled == aVisible;
            gameObject.GetComponent<GUITexture>().enabled = aVisible;
            return !res;
        }
        
		int numOfNeedPoints = 1;
		
		public void SetClear()
		{
			m_drawHandler.SetClear();
		}
        public virtual void SetFigureType(byte aFigureType) {

            figureType = aFigureType;
        }
        public void ClearTexture() {
            m_drawingTarget.ClearTexture();
        }

        /// <summary>
        /// Records reset, but the current colour, width and instrument are recorded again, so later
        /// strokes keep their look.
        /// </summary>
        public void ClearAll() {

            numOfPoint = 0;
            m_drawHandler.ClearAll();
            // Before Start has made the texture (a question replayed to a screen still starting up)
            // there is nothing drawn to clear; Start makes it blank.
            if (m_drawingTarget == null)
                return;
            ClearTexture();
            m_drawingTexture.Apply();
        }

        public void SetIgnoreRect( Rect aBtnRect ) {

            // The horizontal margin works out to 10% of the button height, the same as the
            // vertical one: a 100x40 button gives 100*0.1*0.4 = 4 and 40*0.1 = 4.
            int moveRight = (int) ((aBtnRect.xMax - aBtnRect.xMin) * IGNORE_BUTTON_MARGIN_DIFFERENCE * (aBtnRect.height / aBtnRect.width));
            int moveUp = (int) ((aBtnRect.yMax - aBtnRect.yMin) * IGNORE_BUTTON_MARGIN_DIFFERENCE);

            m_ignoreRect.xMin = aBtnRect.xMin - moveRight;
            m_ignoreRect.xMax = aBtnRect.xMax + moveRight;
            // Flips GUI top-down y to bottom-up: with Screen.height 600 and a button at y 10..50,
            // the ignore band is 546..594.
            m_ignoreRect.yMin = Screen.height - aBtnRect.yMax - moveUp;
            m_ignoreRect.yMax = Screen.height - aBtnRect.yMin + moveUp;

        }
        public virtual void HandlePaintTouch() {

            // Zoom is about the area centre: with X 100, width 800, no slide delta and scale 2,
            // the left edge is 100-400 = -300, so mouse x 500 maps to (500+300)/1600 = 0.5.
            float x = (Input.mousePosition.x - (DrawSizeShared.Instance.GetX() + m_slideDelta.x - DrawSizeShared.Instance.GetWidth() * (m_slideScale - 1f) / 2f)) / (DrawSizeShared.Instance.GetWidth() * m_slideScale);
            float y = (Input.mousePosition.y - (DrawSizeShared.Instance.GetY() + m_slideDelta.y - DrawSizeShared.Instance.GetHeight() * (m_slideScale - 1f) / 2f)) / (DrawSizeShared.Instance.GetHeight() * m_slideScale);

            // These fractions of the screen area are checked alongside the slide fractions, so a
            // zoomed slide part that is off screen cannot be drawn on.
            float xInScreen = (Input.mousePosition.x - DrawSizeShared.Instance.GetScreenX()) / DrawSizeShared.Instance.GetScreenWidth();
            float yScreen = (Input.mousePosition.y - DrawSizeShared.Instance.GetScreenY()) / DrawSizeShared.Instance.GetScreenHeight();


            if (m_tappedNow && Input.GetMouseButtonUp(0)) {

                // A release outside the slide or screen ends the stroke and fires TouchUp, but
                // adds no up record.
                if (x < 0 || x > 1 || y < 0 || y > 1 || xInScreen < 0 || xInScreen > 1 || yScreen < 0 || yScreen > 1) {
                    m_tappedNow = false;
                    if (TouchUp != null) {
                        TouchUp(this);
                    }
                    return;
                }

                // An up record at the release position closes the line; DrawHandler keeps it even
                // when it repeats the last move position.
                if (figureType == DrawInfo.FIGURE_LINE) {
                    m_tappedNow = false;

                    m_drawHandler.AddPosition(DrawInfo.TOUCH_UP_STATE, x, y);
                    if (TouchUp != null) {
                        TouchUp(this);
                    }


                }
                if (figureType == DrawInfo.FIGURE_POINT) {
                    m_tappedNow = false;
                    m_drawHandler.AddPosition(DrawInfo.TOUCH_UP_STATE, x, y);
                    if (TouchUp != null) {
                        TouchUp(this);
                    }
                }
            }


            //чтобы не начинать новые рисунки когда действия рисующего человека вне области экрана

            if (x < 0 || x > 1 || y < 0 || y > 1 || xInScreen < 0 || xInScreen > 1 || yScreen < 0 || yScreen > 1) {

                return;
            }
            

            // While a line is held, a move record is added every frame; DrawHandler drops it when
            // the position has not changed.
            if (figureType != DrawInfo.FIGURE_POINT) {
                if (m_tappedNow) {
                    m_drawHandler.AddPosition(DrawInfo.TOUCH_MOVE_STATE, x, y);
                    m_isNewTap = false;
                }
            }
            if (Input.GetMouseButtonDown(0)) {
                
                // Checked only on mouse down, so a stroke that starts outside the button can still
                // pass over it.
                if ((Input.mousePosition.x >= m_ignoreRect.xMin) && (Input.mousePosition.x <= m_ignoreRect.xMax) && ((Input.mousePosition.y >= m_ignoreRect.yMin) && (Input.mousePosition.y <= m_ignoreRect.yMax))) {
                    Debug.Log("click in ignore rect2");
                    return;
                }

                // A point is recorded on the press alone and leaves m_tappedNow unset.
                if (figureType == DrawInfo.FIGURE_POINT) {                    
                    m_drawHandler.AddPosition(DrawInfo.TOUCH_POINT_STATE, x, y);
                    m_isNewTap = false;
                    numOfPoint++;

                } else if (figureType == DrawInfo.FIGURE_LINE) {

                    // A second press while a line is already held adds no new down record.
                    if (!m_tappedNow) {
                        m_drawHandler.AddPosition(DrawInfo.TOUCH_DOWN_STATE, x, y);
                        m_isNewTap = true;
                    }
                    m_tappedNow = true;
                }
            }




        }

    }
}
