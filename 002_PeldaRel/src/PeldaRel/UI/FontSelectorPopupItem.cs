/*
 * A pooled row in the font selector that shows one font asset and moves it through the states
 * FontCenter reports. SetData binds an asset and tests its state, and FixedUpdate keeps re-testing
 * while the state is Unknow. Notdownload shows a download button. Downloading polls progress each
 * frame until OnDownloadFinished re-tests. A press on a Ready row hands the asset to
 * Parent.ApplyFont. Prepare and Recycle show and hide the row for the pool.
 */
using Evravel.AnimizRest;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Common;

namespace PeldaRel.UI
{
    class FontSelectorPopupItem : UnityGUIFramework.Essential.Interactable, IObjPoolObjectIndexable<AnimizAssetInfo>
    {
        [SerializeField]
        private Color onActived = Color.white;

        private AnimizAssetState m_currentState;
        [SerializeField]
        private MaskableGraphic background;
        [SerializeField]
        private Button downloadButton;
        [SerializeField]
        private Image downloadProgressImg;
        [SerializeField]
        private Text fontTitleText;
        private AnimizAssetInfo data;

        public int DataIndex { get; set; }
        public AnimizAssetInfo Data => data;



        private AnimizAssetState currentState
        {
            get { return m_currentState; }
            set
            {
                // onSetNewAssetState runs only on a real change, so setting the same state again
                // does not refresh the button or the progress visibility.
                if (m_currentState != value)
                {
                    m_currentState = value;
                    onSetNewAssetState(value);
                }
            }
        }

        public FontSelectorPopup Parent { get; internal set; }

        protected override void Start()
        {
            // The button takes the same path as a press on a Notdownload row, and it is visible
            // only in that state.
            downloadButton.onClick.AddListener(beginDownloadFont);
        }

        private void Update()
        {
            // Progress is polled every frame, and only while downloading. OnDownloadFinished is
            // what moves the row out of Downloading.
            if (currentState == AnimizAssetState.Downloading)
            {
                downloadProgressImg.fillAmount = PeldaRelEditor.Editor.FontCenter.QueryDownloadProgress(data);
            }
        }

        private void FixedUpdate()
        {
            // Retries on each physics step while the state is undetermined. This stops once a test
            // returns any other state.
            if (currentState == AnimizAssetState.Unknow)
            {
                ReTestState();
            }
        }

        protected override void onPointerDown()
        {
            // After re-testing, the method calls itself only when TestAssetState returns a
            // definite state.
            if (currentState == AnimizAssetState.Unknow)
            {
                ReTestState();
                if (currentState != AnimizAssetState.Unknow)
                    onPointerDown();
            }
            else
            {
                if (currentState == AnimizAssetState.Downloading)
                {
                    return;
                }
                if (currentState == AnimizAssetState.Notdownload)
                {
                    beginDownloadFont();
                }
                else
                /*Ready*/
                if (currentState == AnimizAssetState.Ready)
                {
                    ApplyFont();
                }
            }
        }

        private void ApplyFont()
        {
            Parent.ApplyFont(data);
        }

        void ReTestState()
        {
            currentState = PeldaRelEditor.Editor.FontCenter.TestAssetState(data);
        }

        internal bool IsDataEquals(AnimizAssetInfo data)
        {
            return this.data == data;
        }

        public void SetData(AnimizAssetInfo data)
        {
            // An asset that is already bound is skipped. data must not be null, since its name is
            // read next.
            if (this.data == data) return;

            name = data.name;
            currentState = AnimizAssetState.Unknow;
            // This is called directly because the setter skips it when the state was already
            // Unknow. Both the button and the progress bar stay hidden until the test below.
            onSetNewAssetState(AnimizAssetState.Unknow);

            // The state is tested once this.data holds the incoming asset.
            this.data = data;
            ReTestState();
            fontTitleText.text = data.name;
        }

        internal void OnDownloadFinished(AnimizAssetInfo data)
        {
            // FontCenter may report completion for any asset, so only the row currently showing
            // that asset is re-tested: Ready when the file is there, Notdownload when a failed
            // download left none.
            if (Data == data)
            {
                ReTestState();
            }
        }

        public void UpdateLocation(Vector2 position)
        {
            Rect.anchoredPosition = position;
        }

        void onSetNewAssetState(AnimizAssetState value)
        {
            // At most one widget shows: the button for Notdownload and the progress image's parent
            // for Downloading. Ready and Unknow hide both.
            downloadButton.gameObject.SetActive(value == AnimizAssetState.Notdownload);
            downloadProgressImg.transform.parent.gameObject.SetActive(value == AnimizAssetState.Downloading);
        }

        private void beginDownloadFont()
        {
            // The row passes itself to FontCenter, then shows its progress bar by switching to
            // Downloading.
            PeldaRelEditor.Editor.FontCenter.BeginDownload(this);
            currentState = AnimizAssetState.Downloading;
        }

        public void OnInstantiate()
        {

        }

        public void Prepare()
        {
            // A pooled row starts with a fully transparent background when it is shown.
            background.color = new Color(0, 0, 0, 0);
            gameObject.SetActive(true);
            
        }

        public void Recycle()
        {
            // Clearing data lets the next SetData bind even the same asset again, which its
            // equality check would otherwise skip.
            data = null;
            gameObject.SetActive(false);
        }
    }
}
