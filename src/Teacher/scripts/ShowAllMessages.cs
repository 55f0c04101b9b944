/*
 * Toggles the all-messages panel from a button click. Each click flips the panel's visibility, the
 * shared presentationLeftPanel.bActShowMessages flag and the button sprite together. Clicks are
 * ignored while presentation.state is testingShowResult.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Server;
using AssemblyCSharp;

namespace Assets.Teacher.scripts
{
    /// <summary>
    /// отображение разделенных сообщений
    /// </summary>
	public class ShowAllMessages : MonoBehaviour
	{
		public GameObject bgAllMessage;
		private bool m_isActive = false;
		
		public Sprite imgActive;
		public Sprite imgSimple;
		
		public void OnClick()
		{
			if (presentation.state == presentation.testingShowResult)
			{
				return;
			}
			m_isActive = !m_isActive;
			bgAllMessage.SetActive(m_isActive);
			presentationLeftPanel.bActShowMessages = m_isActive;
			transform.GetComponent<Image>().sprite = m_isActive ? imgActive : imgSimple;
		}
	}
}
