/*
 * Lazily creates one shared preview manager, which builds a single PreviewSlideTask bound to the
 * first slide loader it receives.
 */
using UnityEngine;

namespace Assets.Teacher.scripts
{
    public class PreviewSlideManager : SlideManagerBase
    {
        private static PreviewSlideManager _instance;

        public PreviewSlideManager()
        {
        }

        /// <summary>
        /// The finalizer closes the task when the manager is collected.
        /// </summary>
        ~PreviewSlideManager()
        {
            if (taskSlide != null) taskSlide.Close();
        }

        public static PreviewSlideManager Instance
        {
            get
            {
                return _instance ?? (_instance = new PreviewSlideManager());
            }
        }

       

        public override void InitTask(common.SlideLoader aSlideLoader)
        {
            if (slideLoader == null)
            {
                slideLoader = aSlideLoader;
            }
            // Later calls keep the first loader and the existing task rather than replacing them.
            if (taskSlide != null) return;
            taskSlide = new PreviewSlideTask();
            taskSlide.SetParams(slideLoader);
        }
    }
}
