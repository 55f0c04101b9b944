/*
 * Requests slide files and applies data to one SlideImage, but only for the slide number currently
 * wanted. LoadAndSetSlide records that number and asks the shared SlideManager to load it. Data
 * then arrives either through OnGetFile, from a server file reply, or through OnSlideData, which
 * the constructor installs as the manager's callback. Both paths end in SetDataToSlideImage, which
 * applies data only when its number matches the pending one and then clears it. Separate lock
 * objects guard the pending number and the image reference.
 */
using AssemblyCSharp;
using Assets.Server;
using Assets.Teacher.scripts;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.common {
    public class SlideLoader {
        protected SlideImage slideImage;

        public EventHandler evOnGetFile;
        public EventHandler evOnGetPreviewFile;
        protected SlideManager slideManager = null;
        protected ushort needSetSlideDataNum = 0;

        protected object lockSlideImage = new object();
        protected object lockNeedNum = new object();

        public SlideLoader()
        {
            slideManager = SlideManager.Instance;
            // Set with = rather than +=, so the manager's slide-data callback becomes this
            // loader's OnSlideData.
            slideManager.evOnSlideData = OnSlideData;
            Debug.Log("SlideLoader constructor");
        }

        /// <summary>
        /// This base version keeps only the current image and ignores the previous and next ones;
        /// overrides receive all three.
        /// </summary>
        public virtual void SetSlideObjects(SlideImage aSlideImg, SlideImage aPrevSlideImg, SlideImage aNextSlideImg)
        {
            lock (lockSlideImage)
            {
                slideImage = aSlideImg;
            }
        }

        /// <summary>
        /// Only sends the query; nothing here waits for the reply.
        /// </summary>
        public void LoadSlide(string aUrl)
        {
            Debug.Log("LoadSlide aUrl==" + aUrl);
            Participator.Instance.GetTestsSession().SendFileQuery(aUrl);
        }

        public void PreLoadSlide(ushort aNum)
        {
            Debug.Log("PreLoadSlide aNum==" + aNum);

            // Skips a slide that is already shown. SetSlideObjects must have run first, since
            // slideImage is null until then.
            if (slideImage.GetSlideNumber() == aNum)
            {
                return;
            }

            ArrayList laNums = new ArrayList { aNum };
            slideManager.LoadSlidePreload(laNums);
        }

        public virtual void LoadAndSetSlide(ushort aNum)
        {
            Debug.Log("LoadAndSetSlide = " + aNum);

            // A slide that is already shown is requested again only when
            // presentation.isSlideForAll is set.
            if (slideImage.GetSlideNumber() == aNum && !presentation.isSlideForAll)
            {
                Debug.Log("LoadAndSetSlide = slideImage.GetSlideNumber()==aNum");
                return;
            }

            // The number is recorded before the load request because incoming data is compared
            // against it, so data arriving right after the request still matches.
            lock (lockNeedNum)
            {
                needSetSlideDataNum = aNum;
            }

            ArrayList laNums = new ArrayList { needSetSlideDataNum };
            slideManager.LoadSlideImmediately(laNums);
        }

        public virtual void OnGetFile(object sender, EventArgs e)
        {
            GetFileIn packetIn = (GetFileIn)sender;
            Debug.Log("SlideLoader OnGetFile curfilename==" + packetIn.GetFileName());

            // The slide number comes from the file name in the reply.
            ushort numer = presentation.GetSlideNumberFromPath(packetIn.GetFileName());
            if (evOnGetFile != null)
            {
                evOnGetFile(packetIn, e);
            }

            // The data is applied first, then handed to the manager to store under its slide
            // number and file name.
            OnSetSlideData(numer, packetIn.GetFileData());

            slideManager.SaveSlide(numer, packetIn.GetFileName(), packetIn.GetFileData());
        }

        public virtual void OnGetPreviewFile(object sender, EventArgs e)
        {
            Debug.Log("SlideLoader OnGetPreviewFile is virtual and empty !!!!!!!!!!!!!!!!!!!!!!!");
        }

        protected void SetDataToSlideImage(SlideImage aSlideImage, ushort aNum, byte[] aData, ref ushort aNeedNum )
        {
            lock (lockNeedNum)
            {
                // A pending value of 0 means nothing is wanted, so slide 0 is never applied here.
                // A mismatch is dropped: for example, pending 5 and incoming 4 does nothing.
                if (aNeedNum <= 0 || aNeedNum != aNum)
                {
                    return;
                }
                Debug.Log("SlideLoader SetDataToSlideImage::aNeedNum==" + aNeedNum + "  aNum==" + aNum);
                // Checked and cleared under the lock before the image is set, so a repeat
                // delivery of the same slide is not applied twice.
                aNeedNum = 0;
            }

            // The image is set while holding only the image lock, after the number lock has been
            // released.
            lock (lockSlideImage)
            {
                aSlideImage.SetSlideData(aData, aNum, false);
            }
        }

        public virtual void OnSetSlideData(ushort aNum, byte[] aData)
        {
            Debug.Log("SliderLoader::OnSetSlideData aNum = " + aNum);
            SetDataToSlideImage(slideImage, aNum, aData, ref needSetSlideDataNum);
        }

        public void OnSlideData(object sender, EventArgs e)
        {
            ReadingSlideFile slideFile = (ReadingSlideFile)sender;
            OnSetSlideData(slideFile.num, slideFile.fileData);
        }

        public ushort GetSlideNumber()
        {
            ushort slideImageNum = slideImage.GetSlideNumber();
            return slideImageNum;
        }
    }

}
