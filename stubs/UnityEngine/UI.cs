// Stand-in for UnityEngine.UI (Unity engine): Graphic, Text and Image (nothing is drawn).
namespace UnityEngine.UI {
    public abstract class Graphic : Behaviour {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic {
        public string text { get; set; } = "";
    }

    public class Image : Graphic {
        public Sprite sprite { get; set; }

        private float fill = 1f;

        /// <summary>Kept in 0..1, as Unity's.</summary>
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }
}
