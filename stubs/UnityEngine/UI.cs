// Stand-in for the Unity engine: the UI image and text that the scripts fill in.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount;
        public Color color;
    }

    public class Text : Behaviour
    {
        string value = "";

        public string text
        {
            get => value;
            set
            {
                if (value != this.value) Engine.Show(gameObject, "\"" + value.Replace("\n", " ") + "\"");
                this.value = value;
            }
        }
    }
}
