/*
 * On the teacher's client only, enabling this object tells the test session to show a single
 * message on the projector and turn on message feedback; disabling turns both off.
 */
using Assets.Teacher.scripts;
using AssemblyCSharp;
using UnityEngine;

namespace Assets.common {
  public class MessagesActivator : MonoBehaviour {

    private void OnEnable() {
      if (!presentation.IsTeacher()) return;

      Participator.Instance.GetTestsSession().SendOneMessageShowOnProjector(true);
      Participator.Instance.GetTestsSession().SendMessageFeedbackActivate(true);
    }

    private void OnDisable() {
      if (!presentation.IsTeacher()) return;

      Participator.Instance.GetTestsSession().SendOneMessageShowOnProjector(false);
      Participator.Instance.GetTestsSession().SendMessageFeedbackActivate(false);
    }
  }
}
