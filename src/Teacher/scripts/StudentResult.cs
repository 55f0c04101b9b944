/*
 * Per-student answer record: drawing handler, draw and calculation flags, name, answer order (-1
 * until set) and an update flag.
 */
using Assets.common.draw;

namespace Assets.Teacher.scripts
{
    public class StudentResult
    {
        public DrawHandler drawedAnswer = null;
        public bool alreadyDrawed =false;
        public bool startingCalculate = false;

        public string studentName = string.Empty;
        public int answerOrderNum = -1;       
        
        public bool needUpdate = true;
    }

}
