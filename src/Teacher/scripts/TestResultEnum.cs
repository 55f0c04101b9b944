/*
 * Three test result states, with Pending as the zero default.
 */
namespace Assets.Teacher.scripts
{
    public enum TestResultEnum
    {
        Pending = 0, 
        Pass,
        Fail
    }
}
