/*
 * List-row component holding a share toggle, a date label and a hidden lecture ID.
 */
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp;
using Assets.common;

namespace Assets.common
{
	public class QuizInfoContainer : MonoBehaviour
	{
        public Toggle shareToggle;
        public Text lectureDateBegin;

        [HideInInspector] public int lectureID;
	}
}
