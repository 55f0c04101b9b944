/*
 * Empty Unity component with no fields or methods; attaching it adds no behaviour.
 */
using UnityEngine;
using SmartLocalization;
using AssemblyCSharp;

using Assets.common.draw;

using Assets.Student;

using Assets.common;

public class AnswersNotify : MonoBehaviour
{

}
