/*
 * Describes a video player view through bindable properties: the file name, the screen height and
 * width, a playback speed and a splash flag, plus a finish callback and a command. The class only
 * holds these values and plays nothing itself, so any playback depends on code that reads them.
 * The splash flag binds two-way by default, so a value set on the view flows back to its bound
 * source.
 */
using System;
using Xamarin.Forms;

namespace ResearchMobile.Controls
{
    public class CustomVideoPlayer : View
    {
        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public static readonly BindableProperty FileNameProperty =
            BindableProperty.Create(
                propertyName: "FileName",
                returnType: typeof(string),
                declaringType: typeof(CustomVideoPlayer),
                defaultValue: "");

        /// <summary>
        /// Both screen dimensions default to 0 until a value is set.
        /// </summary>
        public static readonly BindableProperty ScreenHeightProperty =
           BindableProperty.Create(
               propertyName: "ScreenHeight",
               returnType: typeof(int),
               declaringType: typeof(CustomVideoPlayer),
               defaultValue: 0);

        public static readonly BindableProperty ScreenWidthProperty =
           BindableProperty.Create(
               propertyName: "ScreenWidth",
               returnType: typeof(int),
               declaringType: typeof(CustomVideoPlayer),
               defaultValue: 0);

        /// <summary>
        /// The default is written as 0f so that its type matches the float return type.
        /// </summary>
        public static readonly BindableProperty SpeedProperty =
           BindableProperty.Create(
               propertyName: "Speed",
               returnType: typeof(float),
               declaringType: typeof(CustomVideoPlayer),
               defaultValue: 0f);

        /// <summary>
        /// Two-way default binding mode means a binding to this property needs no mode of its own
        /// for changes on the view to reach the source.
        /// </summary>
        public static readonly BindableProperty IsSplashProperty =
           BindableProperty.Create(
               propertyName: "IsSplash",
               returnType: typeof(bool),
               declaringType: typeof(CustomVideoPlayer),
               defaultBindingMode: BindingMode.TwoWay,
               defaultValue: true);


        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        public int ScreenHeight
        {
            get { return (int)GetValue(ScreenHeightProperty); }
            set { SetValue(ScreenHeightProperty, value); }
        }

        public int ScreenWidth
        {
            get { return (int)GetValue(ScreenWidthProperty); }
            set { SetValue(ScreenWidthProperty, value); }
        }

        public float Speed
        {
            get { return (float)GetValue(SpeedProperty); }
            set { SetValue(SpeedProperty, value); }
        }

        public bool IsSplash
        {
            get { return (bool)GetValue(IsSplashProperty); }
            set { SetValue(IsSplashProperty, value); }
        }

        /// <summary>
        /// These two are plain properties, not bindable, so a binding cannot set them; only code
        /// can assign them.
        /// </summary>
        public EventHandler OnFinish { get; set; }

        public Command PlayingCommand { get; set; }
    }
}
