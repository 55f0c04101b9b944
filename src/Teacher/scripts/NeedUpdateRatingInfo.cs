/*
 * Holds a rating-update flag and a start time stamped when constructed.
 */
using System;

namespace Assets.Teacher.scripts
{
    public class NeedUpdateRatingInfo
    {
        public bool isNeedUpdate = false;
        public DateTime needSendStartTime = DateTime.Now;
    }

}
