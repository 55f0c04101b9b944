using UnityEngine;
using AssemblyCSharp;

namespace Assets.Teacher.scripts
{
    /// <summary>
    /// парный класс для клиентского SlideForAll
    /// При true - клиенты будут листать слайды вместе с учителем
    /// При false - клиенты вернут управление со слайдами себе.
    /// </summary>
	public class SlideForAll : MonoBehaviour
	{
		private Participator m_participator;
			
		void Start()
		{
			m_participator = Participator.Instance;
		}
    	
		/// <summary>
		/// True makes students follow the teacher's slides, and false gives them back control.
		/// </summary>
		public void SendSlideForAll(bool isSlide)
		{
			// m_participator is null until Start has run.
			if (m_participator == null)
			{
				Debug.Log("SendSlideForAll::participator == null");
				return;
			}
			TestsSession session = m_participator.GetTestsSession();
			session.SendSlideForAll(isSlide);
		}
	}
}
