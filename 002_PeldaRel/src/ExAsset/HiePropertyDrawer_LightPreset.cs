/*
 * Drawer for an integer light-preset property built from a row of toggles: switching a toggle on
 * writes that toggle's position in the array into the property's Value. It also holds a serialized
 * table of eight named presets, each pairing an intensity with a color unpacked from an integer by
 * toColor. SetProperty only stores the property.
 */
using ExAsset;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ExAsset
{
    public class HiePropertyDrawer_LightPreset : CalraRio.PropertyDrawer<HieProperty_LightPreset>
    {
        [SerializeField]
        private Toggle[] toggles;
        public HieProperty_LightPreset Reference => reference;
        private int ActiveIndex
        {
            // Reading always gives 0; writing stores the index into the property's Value.
            get => 0;
            set => Reference.Value = value;
        }

        void Start()
        {
            RegisterEvent();
        }

        private void RegisterEvent()
        {
            for (int i = 0; i < toggles.Length; i++)
            {
                // A C# for loop shares one variable across iterations, so without this copy every
                // lambda would see toggles.Length instead of its own index.
                int k = i;
                // Acts only on the switch to on and ignores the false event a toggle raises when
                // it turns off.
                UnityEngine.Events.UnityAction<bool> action = (enable) => { if (enable) ActiveIndex = k; };
                toggles[i].onValueChanged.AddListener(action);
            }
        }

        public override void SetProperty(HieProperty_LightPreset property)
        {
            this.reference = property;
        }

        /// <summary>
        /// One serialized preset entry: display name, light intensity and color.
        /// </summary>
        [System.Serializable]
        private class PresetDetails
        {
            public string Name;
            public float Intensity;
            public Color Color;
        }

        /// <summary>
        /// These are field initializer defaults; Unity serialization can replace them with values
        /// saved on the component.
        /// </summary>
        [SerializeField]
        PresetDetails[] Details = new PresetDetails[]
        {
            new PresetDetails{
                Name="#1",
                Color = toColor(15066597),
                Intensity=.85f
            },
            new PresetDetails{
                Name="#2",Color = toColor(12247264), Intensity=.8f
            },
            new PresetDetails{
                Name="#3",Color = toColor(14267548), Intensity=.8f
            },
            new PresetDetails{
                Name="#4",Color = toColor(13939922), Intensity=.7f
            },
            new PresetDetails{
                Name="#5",Color = toColor(10928340), Intensity=.7f
            },
            new PresetDetails{
                Name="#6",Color= toColor(13220059), Intensity=.7f
            },
            new PresetDetails{
                Name="#7",Color = toColor(13557418), Intensity=.7f
            },
            new PresetDetails{
                Name="#8",Color = toColor(14396595), Intensity=.7f
            },
        };

        internal static int GetPreset(int value)
        {
            return value;
        }
        static HiePropertyDrawer_LightPreset FindActiveInstance()
        {
            // FindObjectOfType returns the first active loaded instance it finds, or null when
            // there is none.
            var instance = FindObjectOfType<HiePropertyDrawer_LightPreset>();
            return instance;
        }

        public override void Refresh()
        {
        }

        internal static int TryParseIndex(int globalLighting)
        {
            EvravelDebug.LogError("Get Preset index.");
            return 0;
        }

        /// <summary>
        /// Packs a color into a 0xRRGGBB integer, each channel truncated from 0..1 to 0..255; e.g.
        /// (1, 0.5, 0) gives 255&lt;&lt;16 + 127&lt;&lt;8 = 16744192.
        /// </summary>
        static long GetColorHashByRGB(Color c)
        {
            return 0
                + (int)(c.b * 255)
                + (((int)(c.g * 255)) << 8)
                + (((int)(c.r * 255)) << 16)
                ;
        }

        /// <summary>
        /// Reverses that packing: dividing by 256 splits the integer into bytes, lowest byte blue,
        /// middle green, top red; e.g. 660510 (0x0A141E) gives r=10, g=20, b=30.
        /// </summary>
        static Color toColor(int cc)
        {

            int _16 = 16 * 16;
            var c10 = cc % _16;
            var c100 = cc / _16 % _16;
            var c1000 = cc / _16 / _16;
            var c = From0xX2Color(c1000, c100, c10);
            return c;
        }
        /// <summary>
        /// Turns 0..255 channel integers into an opaque Color by dividing by 255; s is zero and
        /// changes nothing.
        /// </summary>
        public static Color From0xX2Color(int r, int g, int b)
        {
            var s = -0;
            return new Color(r / 255.0f + s, g / 255.0f + s, b / 255.0f + s, 1);
        }
    }
}
