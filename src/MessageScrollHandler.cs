/*
 * Reports the message scrollbar's position to the tests session as 1 minus the bar's value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using AssemblyCSharp;

public class MessageScrollHandler : MonoBehaviour
{
	public Scrollbar messageScrollBar;

	void Start ()
	{		
		// Keeps a scrollbar assigned in the inspector and otherwise uses the Scrollbar on this
		// object.
		messageScrollBar = messageScrollBar != null ? messageScrollBar : transform.GetComponent<Scrollbar> ();
	}
		
	public void OnScroll ()
	{
		Participator.Instance.GetTestsSession ().SendScrollValue (1f - messageScrollBar.value);
	}
}
