/*
 * Drives one preloader shared through a static field. Start schedules UpdateRot every 0.05 seconds
 * to call the preloader's UpdateRot, and OnGUI draws it while the static visible flag is set. The
 * Set methods replace the static Preloader used by every instance and by the static draw helpers,
 * so one of them must run before the first update or draw.
 */
using UnityEngine;

namespace Assets.common
{
public class PreloaderByRect : MonoBehaviour
{
    public static bool visible = true;
    protected static Preloader m_preloader;

    // Use this for initialization
    protected void Start()
    {
        InvokeRepeating("UpdateRot", 0.0f, 0.05f);
    }

    public void SetPreloadZoneRectLocalIn(Rect aRect, Rect aParentRect)
    {
        Texture2D aTex = Resources.Load<Texture2D>("common/img/preloader_black");
        m_preloader = new Preloader(aTex, aRect);
        // The parent rect is passed on to the preloader so it can place aRect relative to it.
        m_preloader.SetParentRect(aParentRect);
    }
    
    public void SetPreloadZoneRect(Rect aRect)
    {
        Texture2D aTex = Resources.Load<Texture2D>("common/img/preloader_black");        
        m_preloader = new Preloader(aTex, aRect);
    }  

    private void UpdateRot()
    {
        m_preloader.UpdateRot();
    }

    private void OnDestroy()
    {        
        Resources.UnloadUnusedAssets();
    }

    public static void DrawPreloader(Rect aRect)
    {
        m_preloader.DrawPreloader(aRect);
    }
    public static void DrawPreloaderSlide(Rect aRect)
    {
        m_preloader.OnGUISlide(aRect);
    }
    protected void OnGUI()
    {
        // The static flag hides the preloader for every instance at once.
        if (!visible) return;

        m_preloader.OnGUI();
    }

}
}
