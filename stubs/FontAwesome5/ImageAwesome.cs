// Stand-in for FontAwesome5's ImageAwesome (WPF), which NuGet does not serve: an image of an icon
// that can spin. The installer uses the spinner (Icon="Solid_Spinner", Spin); its drawing here is
// eight dots on a circle, growing around it.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.fontawesome.com/icons/", "FontAwesome5")]

namespace FontAwesome5
{
    /// <summary>
    /// This stub's enum has only these two members, while FontAwesome5's enum names every icon of
    /// its font.
    /// </summary>
    public enum EFontAwesomeIcon
    {
        None = 0,
        Solid_Spinner,
    }

    public class ImageAwesome : Image
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(EFontAwesomeIcon), typeof(ImageAwesome),
            new PropertyMetadata(EFontAwesomeIcon.None, (d, e) => ((ImageAwesome)d).Draw()));

        public static readonly DependencyProperty SpinProperty = DependencyProperty.Register(
            nameof(Spin), typeof(bool), typeof(ImageAwesome),
            new PropertyMetadata(false, (d, e) => ((ImageAwesome)d).Rotate((bool)e.NewValue)));

        private readonly RotateTransform rotation = new RotateTransform();

        public ImageAwesome()
        {
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = rotation;
        }

        public EFontAwesomeIcon Icon
        {
            get => (EFontAwesomeIcon)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public bool Spin
        {
            get => (bool)GetValue(SpinProperty);
            set => SetValue(SpinProperty, value);
        }

        private void Draw()
        {
            // Any icon other than the spinner leaves the image empty here, while FontAwesome5
            // draws the glyph of whichever icon is set.
            if (Icon != EFontAwesomeIcon.Solid_Spinner)
            {
                Source = null;
                return;
            }
            var dots = new GeometryGroup();
            for (int i = 0; i < 8; i++)
            {
                double angle = i * Math.PI / 4;
                double radius = 4 + i * 0.75;
                dots.Children.Add(new EllipseGeometry(new Point(50 + 38 * Math.Sin(angle), 50 - 38 * Math.Cos(angle)), radius, radius));
            }
            // An empty square around the dots keeps the circle's centre in the image's centre.
            var drawing = new DrawingGroup();
            drawing.Children.Add(new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, 100, 100))));
            drawing.Children.Add(new GeometryDrawing(Brushes.Black, null, dots));
            drawing.Freeze();
            Source = new DrawingImage(drawing);
        }

        private void Rotate(bool spin)
        {
            if (spin)
                rotation.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever });
            else
                rotation.BeginAnimation(RotateTransform.AngleProperty, null);
        }
    }
}
