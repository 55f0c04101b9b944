/*
 * Supplies one shared scaling object for a 1024 by 768 base layout, created when Instance is first
 * read.
 */
using UnityEngine;

namespace Assets.Teacher.scripts
{
    public class ScaleCoordinates2 : Assets.common.ScaleCoordinates
    {
        private static ScaleCoordinates2 instance = null;

        public ScaleCoordinates2() {
            baseScreenWidth = 1024;
            baseScreenHeight = 768;
            // Runs after the base size is set, using the screen size at creation time.
            InitBalans(Screen.width, Screen.height);
        }

        public static ScaleCoordinates2 Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ScaleCoordinates2();
                }

                return instance;
            }
        }
    }
}
