/*
 * Defines a templated WPF control that shows a measured value as an animated bar height, plus text
 * fields and a status that cross-fades two panels from the control's template. Setting Value
 * animates the "rootCurrentValue" grid's height, and setting Status fades the
 * "progressStatusContent" and "completedStatusContent" panels in or out. Both callbacks look up
 * their parts with GetTemplateChild. If the template is not applied yet, or a part is missing or
 * of another type, the change is skipped and the template's own starting values stay in place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GarriTra.Plugin.Popups
{
    public class SpeedBall : Control
    {
        /// <summary>
        /// Registers the dependency properties and points DefaultStyleKey at this type, so the look
        /// comes from a style keyed by SpeedBall. Value defaults to 0 and Status to Unknow, and WPF
        /// fires a changed callback only when the value actually differs, so these defaults are
        /// never animated.
        /// </summary>
        static SpeedBall()
        {
            ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(SpeedBall), new FrameworkPropertyMetadata(0.0d, OnValueChanged));
            TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(SpeedBall));
            DelayProperty = DependencyProperty.Register("Delay", typeof(string), typeof(SpeedBall));
            PacketLossRateProperty = DependencyProperty.Register("PacketLossRate", typeof(string), typeof(SpeedBall));
            StatusProperty = DependencyProperty.Register("Status", typeof(SpeedBallStatue), typeof(SpeedBall), new FrameworkPropertyMetadata(SpeedBallStatue.Unknow, OnStatusChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SpeedBall), new FrameworkPropertyMetadata(typeof(SpeedBall)));
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public static readonly DependencyProperty ValueProperty;
        /// <summary>
        /// Pixels of bar height per unit of Value.
        /// </summary>
        double baseValue = 1.58;
        /// <summary>
        /// Animates from the old height to the new one rather than setting Height directly. For
        /// example, going from 20 to 50 animates Height from 31.6 to 79 over half a second.
        /// </summary>
        static void OnValueChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var speedBall = element as SpeedBall;
            Grid rootCurrentValue = speedBall.GetTemplateChild("rootCurrentValue") as Grid;
            if (rootCurrentValue != null)
            {
                var v1 = (double)e.OldValue * speedBall.baseValue;
                var v2 = (double)e.NewValue * speedBall.baseValue;
                DoubleAnimation da = new DoubleAnimation(v1, v2, new Duration(TimeSpan.FromSeconds(0.5)));
                // The animation keeps its default HoldEnd fill, so it holds the final height.
                // Starting a new one replaces a running one, and the bar jumps to the start value
                // taken from the old Value.
                rootCurrentValue.BeginAnimation(Grid.HeightProperty, da);
            }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public static readonly DependencyProperty TitleProperty;

        public string Delay
        {
            get { return (string)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }
        public static readonly DependencyProperty DelayProperty;

        public string PacketLossRate
        {
            get { return (string)GetValue(PacketLossRateProperty); }
            set { SetValue(PacketLossRateProperty, value); }
        }
        public static readonly DependencyProperty PacketLossRateProperty;

        public SpeedBallStatue Status
        {
            get { return (SpeedBallStatue)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }
        public static readonly DependencyProperty StatusProperty;

        /// <summary>
        /// Each status fades the matching panel to 1 and the other to 0, while the default enum
        /// value hides both. Any other status value does nothing. Each fade starts only when a
        /// panel sits at exactly 0 or 1. A panel still mid-fade reads an in-between opacity, so a
        /// status change during those 0.3 seconds leaves it alone.
        /// </summary>
        static void OnStatusChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var speedBall = element as SpeedBall;
            var completedStatusContent = speedBall.GetTemplateChild("completedStatusContent") as Grid;
            if (completedStatusContent != null)
            {
                var progressStatusContent = speedBall.GetTemplateChild("progressStatusContent") as StackPanel;
                if (progressStatusContent != null)
                {
                    var newStatus = (SpeedBallStatue)e.NewValue;
                    if (newStatus == SpeedBallStatue.Progress)
                    {
                        if (progressStatusContent.Opacity == 0)
                        {
                            DoubleAnimation da = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.3)));
                            // Stop removes the animated value when the fade ends, and the
                            // Completed handler then writes the end value as the local Opacity.
                            // Without this pair, the exact 0 and 1 checks on later status changes
                            // would not see a settled value.
                            da.FillBehavior = FillBehavior.Stop;
                            da.Completed += (s, ee) =>
                            {
                                progressStatusContent.Opacity = 1;
                            };
                            progressStatusContent.BeginAnimation(StackPanel.OpacityProperty, da);
                        }
                        if (completedStatusContent.Opacity == 1)
                        {
                            DoubleAnimation da = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.3)));
                            da.FillBehavior = FillBehavior.Stop;
                            da.Completed += (s, ee) =>
                            {
                                completedStatusContent.Opacity = 0;
                            };
                            completedStatusContent.BeginAnimation(StackPanel.OpacityProperty, da);
                        }
                    }
                    else if (newStatus == SpeedBallStatue.Completed)
                    {
                        // The Completed branch mirrors the Progress branch with the panels
                        // swapped.
                        if (completedStatusContent.Opacity == 0)
                        {
                            DoubleAnimation da = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0.3)));
                            da.FillBehavior = FillBehavior.Stop;
                            da.Completed += (s, ee) =>
                            {
                                completedStatusContent.Opacity = 1;
                            };
                            completedStatusContent.BeginAnimation(StackPanel.OpacityProperty, da);
                        }
                        if (progressStatusContent.Opacity == 1)
                        {
                            DoubleAnimation da = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.3)));
                            da.FillBehavior = FillBehavior.Stop;
                            da.Completed += (s, ee) =>
                            {
                                progressStatusContent.Opacity = 0;
                            };
                            progressStatusContent.BeginAnimation(StackPanel.OpacityProperty, da);
                        }
                    }
                    else if (newStatus == default(SpeedBallStatue))
                    {
                        // The default status fades out whichever panels are fully visible and
                        // starts no fade-in.
                        if (completedStatusContent.Opacity == 1)
                        {
                            DoubleAnimation da = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.3)));
                            da.FillBehavior = FillBehavior.Stop;
                            da.Completed += (s, ee) =>
                            {
                                completedStatusContent.Opacity = 0;
                            };
                            completedStatusContent.BeginAnimation(StackPanel.OpacityProperty, da);
                        }
                        if (progressStatusContent.Opacity == 1)
                        {
                            DoubleAnimation da = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(0.3)));
                            da.FillBehavior = FillBehavior.Stop;
                            da.Completed += (s, ee) =>
                            {
                                progressStatusContent.Opacity = 0;
                            };
                            progressStatusContent.BeginAnimation(StackPanel.OpacityProperty, da);
                        }
                    }
                }
            }
        }
    }
}
