// Stand-in of Lottie.Forms' AnimationView: keeps what the page sets and whether it plays; draws nothing.
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        public string Animation { get; set; }
        public bool AutoPlay { get; set; }
        public bool Loop { get; set; }
        public float Progress { get; set; }
        public float Speed { get; set; } = 1;
        public bool IsAnimationPlaying { get; private set; }

        public void Play()
        {
            IsAnimationPlaying = true;
        }
    }
}
