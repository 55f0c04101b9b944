/*
 * Shows a full-screen tour of five page images that the user swipes through horizontally, with a
 * row of dots marking the current page. The constructor builds the scroll area and loads the
 * images. Show and Hide toggle visibility and mirror it into presentationLeftPanel.bActTour.
 * Update and Draw are meant to be called every frame: Update drives the scroll only while visible,
 * and Draw lays the pages out side by side, offset by the scroll position. The touch callbacks
 * snap the strip to one page when a drag ends.
 */
using System.Collections.Generic;
using UnityEngine;

using Assets.common;

namespace Assets.Teacher.scripts
{
    public class TourScreens
    {
        List<GUIImage> m_pagesImg = new List<GUIImage>();
        ScrollBase m_pageScroll;

        GUIStyle m_hidedBtnStyle;
        /// <summary>
        /// Sets how many page images are loaded, the scroll limits, how many pages are laid out and
        /// how many indicator dots are drawn.
        /// </summary>
        int m_maxPages = 5;
        int m_currentPage = 0;
        bool m_visible = false;


        GUIImage m_activePageImg;
        GUIImage m_nonactivePageImg;

        /// <summary>
        /// Scroll position and time captured at touch-down, compared in TouchUp to tell a quick
        /// flick from a slow drag.
        /// </summary>
        float m_prevPressTime;
        float m_prevPressDelta;
        public TourScreens()
        {
            m_pageScroll = new ScrollBase(new Rect(0, 0, Screen.width, Screen.height));
            // The limits are six screen widths each way, wider than the page strip, so the page
            // index is clamped in TouchUp rather than by the scroll limits.
            m_pageScroll.maxScrollX = Screen.width * (m_maxPages + 1);
            m_pageScroll.minScrollX = -Screen.width * (m_maxPages + 1);
            m_pageScroll.SetActiveRect(new Rect(0, 0, Screen.width, Screen.height));
            m_pageScroll.touchUp = TouchUp;
            m_pageScroll.touchDown = TouchDown;


            // Loads page1_en through page5_en, each passed through Translate before use as the
            // image name, so index 0 is the first page.
            for(int i=1; i<=m_maxPages; i++)
            {
                string pageName = "Teacher/img/tour/page" + i + "_en";
                GUIImage page = new GUIImage(Translate.Instance.T(pageName));
                m_pagesImg.Add(page);
            }

            m_nonactivePageImg = new GUIImage("Teacher/img/tour/circle0");
            m_activePageImg = new GUIImage("Teacher/img/tour/circle1");

            
        }

        ~TourScreens()
        {
            m_pagesImg.Clear();
        }

        public void OnDestroy()
        {
            m_visible = false;
            // Clears the shared flag along with visibility, as Hide does, before unloading unused
            // assets.
            presentationLeftPanel.bActTour = false;
            Resources.UnloadUnusedAssets();
        }

        void TouchDown()
        {
            float scrollPos = m_pageScroll.GetScrollX();
            m_prevPressDelta = scrollPos;
            m_prevPressTime = Time.time;
        }

        void TouchUp()
        {
            float scrollPos = m_pageScroll.GetScrollX();

            // Later pages sit at negative scroll offsets, so the page index is only recomputed for
            // a negative position; otherwise the strip snaps back to the page it already had.
            if(scrollPos < 0)
            {
                // A release within half a second moves exactly one page in the drag direction:
                // ending further left than it started goes forward.
                if(Time.time - m_prevPressTime < 0.5)
                {
                    if (m_prevPressDelta > scrollPos)
                    {
                        ++m_currentPage;
                    }
                    else if (m_prevPressDelta < scrollPos)
                    {
                        --m_currentPage;
                    }
                }
                else
                {
                    // A slow release rounds to the nearest page, e.g. width 1000 and scroll -2600
                    // give 2.6, fraction 0.6, page 3, while -2400 gives page 2.
                    float floatpos = Mathf.Abs(scrollPos) / Screen.width;
                    float fractional = floatpos - Mathf.Floor(floatpos);
                    float trunc = floatpos - fractional;
                    if (fractional > 0.5f)
                    {
                        m_currentPage = ((int)trunc) + 1;
                    }
                    else
                    {
                        m_currentPage = (int)trunc;
                    }
                }


                // Keeps the index within 0 to 4, so a flick past either end stays on the first or
                // last page.
                if (m_currentPage >= m_maxPages)
                {
                    m_currentPage = m_maxPages - 1;
                }
                if (m_currentPage < 0)
                {
                    m_currentPage = 0;
                }
            }

            // Snaps only when the scroll reports no drag in progress, moving the strip so the
            // current page fills the screen.
            if (!m_pageScroll.draggedNow)
            {
                m_pageScroll.GoToX(-m_currentPage * Screen.width);
            }
        }

        public void Update()
        {
            if (!m_visible)
                return;
            m_pageScroll.Update();            
        }

        private void InitStyle()
        {
            // The transparent style is created once and reused by the invisible hint buttons.
            if(m_hidedBtnStyle == null)
            {
                m_hidedBtnStyle = GlobalManager.CreateButtonStyle(GlobalManager.MakeTex(2, 2, new Color32(0, 0, 0, 0)), new RectOffset(0, 0, 0, 0));
            }
        }



        private void DrawHint()
        {

            // Transparent buttons are placed with x offsets of whole screen widths, so they land
            // on the third, fourth and fifth pages and scroll with them; the first two open a
            // translated link.
            if (GUI.Button(new Rect(Screen.width * 2 + Screen.width * 0.635f, Screen.height * 0.3333f, Screen.width * 0.349f, Screen.height * 0.0781f), string.Empty, m_hidedBtnStyle))
            {
                Application.OpenURL(Translate.Instance.T("http://www.lectureracing.com/?lang=en"));
            }

            if (GUI.Button(new Rect(Screen.width * 3 + Screen.width * 0.195f, Screen.height * 0.73f, Screen.width * 0.253f, Screen.height * 0.0781f), string.Empty, m_hidedBtnStyle))
            {
                Application.OpenURL(Translate.Instance.T("http://www.lectureracing.com/?lang=en"));
            }


            // Tapping this region on the last page closes the tour.
            if (GUI.Button(new Rect(Screen.width * 4 + Screen.width * 0.317f, Screen.height * 0.63f, Screen.width * 0.375f, Screen.height * 0.13f), string.Empty, m_hidedBtnStyle))
            {
                Hide();
            }
        }

        void DrawPageIndicator()
        {
            int topHeight = presentationTopPanel.GeTopPanelHeight();
            float indicSize = ScaleCoordinates2.Instance.GetScaleW(13, true);

            // Dots are one indicator size wide with equal gaps, so n dots span size*(2n-1); with
            // width 1000, size 13 and five dots, the row spans 117 and starts at 441.5.
            float startPointX = Screen.width / 2 - indicSize * (m_maxPages * 2 - 1) / 2.0f;
            for (int i = 0; i < m_maxPages; i++)
            {
                if(i == m_currentPage)
                {
                    m_activePageImg.DrawImage(new Rect(startPointX + i * indicSize * 2, Screen.height - indicSize - topHeight * 0.4f, indicSize, indicSize), string.Empty);
                }
                else
                {
                    m_nonactivePageImg.DrawImage(new Rect(startPointX + i * indicSize * 2, Screen.height - indicSize - topHeight * 0.4f, indicSize, indicSize), string.Empty);
                }
            }
        }

        public void Draw()
        {
            // Runs before the visibility check, so the button style exists by the first visible
            // frame.
            InitStyle();

            if (!m_visible)
                return;

            
            float scrollPos = m_pageScroll.GetScrollX();

            int topHeight = presentationTopPanel.GeTopPanelHeight();



            
            // The group's origin follows the scroll position and sits below the top panel, so page
            // and button rects are relative to the page strip.
            GUI.BeginGroup(new Rect(scrollPos, topHeight, Screen.width * m_maxPages, Screen.height));


            for (int i = 0; i < m_maxPages; i++)
            {
                m_pagesImg[i].DrawImage(new Rect(i * Screen.width, 0, Screen.width, Screen.height - topHeight), string.Empty);
            }
            DrawHint();
            GUI.EndGroup();

            // Drawn after the group ends so the dots stay fixed in screen coordinates instead of
            // scrolling.
            DrawPageIndicator();
        }

        public void Show()
        {
            m_visible = true;
            presentationLeftPanel.bActTour = true;
        }

        public void Hide()
        {
            m_visible = false;
            presentationLeftPanel.bActTour = false;
        }

        public bool Visible
        {
            get { return m_visible; }
        }
    }
}
