/*
 * Previews a scene audio source from the property panel. The property holds an AudioSource. The
 * drawer plays that source's clip, pitch and volume through its own AudioSource, shows progress on
 * a slider, and switches between the play and stop buttons each frame.
 */
namespace ExAsset
{
    using CalraRio;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;

    public class HiePropertyDrawer_AudioPlayer : PropertyDrawer<HieProperty_AudioClip>
    {
        [SerializeField]
        Button play;
        [SerializeField]
        Button stop;
        [SerializeField]
        Slider progress;

        /// <summary>
        /// Added in Start on this drawer's GameObject, so a preview never plays through the scene's
        /// own source.
        /// </summary>
        AudioSource player;

        private void Start()
        {
            this.stop.gameObject.SetActive(false);
            this.play.onClick.AddListener(playAudio);
            this.stop.onClick.AddListener(stopAudio);
            player = this.gameObject.AddComponent<AudioSource>();
            progress.value = 0;
            // reference must already be set when Start runs, or reading FieldName here throws.
            GetComponentInChildren<Text>().text = this.reference.FieldName;
        }

        private void Update()
        {
            if (player.isPlaying)
            {
                // Fraction played: 1.5 s into a 6 s clip gives 0.25.
                progress.value = player.time / player.clip.length;
                if (Player.isPlaying)
                {
                    stopAudio();
                }
            }
            play.gameObject.SetActive(!player.isPlaying);
            stop.gameObject.SetActive(player.isPlaying);
        }

        protected override void onSetProperty()
        {

        }

        private void stopAudio()
        {
            this.player.Stop();
        }

        /// <summary>
        /// Settings are copied when play is pressed, so later changes to the source do not reach a
        /// preview that is already playing.
        /// </summary>
        private void playAudio()
        {
            AudioSource source = this.reference.GetAudioSource();

            player.clip = source.clip;
            player.pitch = source.pitch;
            player.volume = source.volume;
            player.Play();
        }
    }

    public class HieProperty_AudioClip:Property<int>
    {
        AudioSource audio;

        public HieProperty_AudioClip(AudioSource audio)
        {
            this.audio = audio;
        }

        public override string PropertyType => "audioclip";

        internal AudioSource GetAudioSource()
        {
            return this.audio;
        }
    }
}
