/*
 * On the teacher's client only, enabling this object tells the test session to show all messages
 * on the projector, and disabling hides them.
 */
using Assets.Teacher.scripts;
using AssemblyCSharp;
using UnityEngine;

namespace Assets.common {
  public class MessagesAllActivator : MonoBehaviour {

    private void OnEnable() {
      if (!presentation.IsTeacher()) return;

      Participator.Instance.GetTestsSession().SendMessagesShowOnProjector(true);
    }

    private void OnDisable() {
      if (!presentation.IsTeacher()) return;

      Participator.Instance.GetTestsSession().SendMessagesShowOnProjector(false);
    }
  }
}
