using System;
using System.Collections;
using AssemblyCSharp;
using Assets.common;
using Assets.Server;

namespace Assets.Teacher.scripts
{
	/// <summary>
	/// The teacher's loader: besides the current slide it fills the previous and the next
	/// SlideImage, so a step to either shows at once, and it feeds the thumbnails strip from
	/// PreviewSlideManager. Answers come on a network thread; the images take them under the
	/// loader's locks.
	/// </summary>
	public class SlideLoaderTeacher : SlideLoader
	{
		private SlideImage prevSlideImage;
		private SlideImage nextSlideImage;
		private ushort needSetPrevSlideDataNum = 0;
		private ushort needSetNextSlideDataNum = 0;

		/// <summary>
		/// Binds this loader to SlideManager and starts the thumbnails of the presentation over.
		/// </summary>
		public void Init()
		{
			SlideManager.Instance.Init(TestsSession.TYPE_TEACHER, this);

			PreviewSlideManager previewSlideManager = PreviewSlideManager.Instance;
			previewSlideManager.Reset();
			previewSlideManager.countSlide = presentation.slideCount;
			previewSlideManager.InitTask(this);
		}

		public override void SetSlideObjects(SlideImage aSlideImg, SlideImage aPrevSlideImg, SlideImage aNextSlideImg)
		{
			base.SetSlideObjects(aSlideImg, aPrevSlideImg, aNextSlideImg);
			lock (lockSlideImage)
			{
				prevSlideImage = aPrevSlideImg;
				nextSlideImage = aNextSlideImg;
			}
		}

		/// <summary>
		/// Loads the slide as the base loader does, then the neighbours the side images do not
		/// hold yet.
		/// </summary>
		public override void LoadAndSetSlide(ushort aNum)
		{
			base.LoadAndSetSlide(aNum);

			ArrayList laNums = new ArrayList();
			lock (lockNeedNum)
			{
				if (aNum < presentation.slideCount && nextSlideImage.GetSlideNumber() != aNum + 1)
				{
					needSetNextSlideDataNum = (ushort)(aNum + 1);
					laNums.Add(needSetNextSlideDataNum);
				}
				if (aNum > 1 && prevSlideImage.GetSlideNumber() != aNum - 1)
				{
					needSetPrevSlideDataNum = (ushort)(aNum - 1);
					laNums.Add(needSetPrevSlideDataNum);
				}
			}

			if (laNums.Count > 0)
			{
				slideManager.LoadSlideImmediately(laNums);
			}
		}

		public override void OnSetSlideData(ushort aNum, byte[] aData)
		{
			base.OnSetSlideData(aNum, aData);
			SetDataToSlideImage(nextSlideImage, aNum, aData, ref needSetNextSlideDataNum);
			SetDataToSlideImage(prevSlideImage, aNum, aData, ref needSetPrevSlideDataNum);
		}

		/// <summary>
		/// A thumbnail has come (network thread): recorded for PreviewSlideManager, then passed
		/// on to the presentation screen.
		/// </summary>
		public override void OnGetPreviewFile(object sender, EventArgs e)
		{
			GetFileIn incoming = (GetFileIn)sender;
			ushort numSlide = presentation.GetSlideNumberFromPath(incoming.GetFileName());
			PreviewSlideManager.Instance.OnLoadedSlide(numSlide, incoming.GetFileName(), incoming.GetFileData());

			if (evOnGetPreviewFile != null)
			{
				evOnGetPreviewFile(incoming, e);
			}
		}
	}
}
