using UnityEngine;
using SmartLocalization;
using AssemblyCSharp;

using Assets.common.draw;

using Assets.Student;
using Assets.Server.Basess;

using Assets.common;
using Assets.common.Binary.Messages;

/// <summary>
/// A component with no members.
/// </summary>
public class AnswersNotify : MonoBehaviour
{

}
