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

        public float fillAmount { get; set; } = 1f;
    }
}
