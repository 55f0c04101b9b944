/*
 * Holds quiz totals as tab- and comma-separated text, each in a full and a short form.
 */
namespace Assets.common
{
    public struct QuizTotalsInfo
    {
        public string TSVString;
        public string TSVStringShort;
        public string CSVString;
        public string CSVStringShort;
    }
}
