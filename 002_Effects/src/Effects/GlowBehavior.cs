/*
 * Gives any FrameworkElement a coloured glow, driven by two attached properties: GlowState and
 * HasError. A change to either property installs a DropShadowEffect on the element's Effect and
 * starts one of four static storyboards that animate its BlurRadius. The storyboards are built
 * once and shared by every element. The transient ones (glow, hint, single hint) reset the
 * element's GlowState to None when they complete, which clears the effect again. The HasError
 * storyboard holds its final blur until HasError returns to false. Both properties write the same
 * Effect value, so whichever changes last decides what is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace Effects
{
    public static class GlowBehavior
    {
        /// <summary>
        /// Builds the one-shot pulse: blur sits at 20 for 500 ms, then eases down to 0 by 750 ms.
        /// </summary>
        private static Storyboard InitGlow()
        {
            var sbAnim = new DoubleAnimationUsingKeyFrames()
            {
                KeyFrames = new DoubleKeyFrameCollection()
                    {
                        new EasingDoubleKeyFrame(20, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0))),
                        new EasingDoubleKeyFrame(20, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(500))),
                        new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(750))),
                    }
            };
            // The path reaches through the element's Effect, so a DropShadowEffect must already be
            // set on the target before Begin is called.
            Storyboard.SetTargetProperty(sbAnim, new PropertyPath("(Effect).(DropShadowEffect.BlurRadius)"));
            var result = new Storyboard()
            {
                FillBehavior = FillBehavior.Stop,
                Children = { sbAnim }
            };
            // When the storyboard completes, this handler strips the animation and resets
            // GlowState to None.
            result.Completed += StoryboardGlowCompleted;
            sbAnim.Freeze();
            return result;
        }

        /// <summary>
        /// Builds the steady error glow. Its single key frame has no earlier frame, so the blur
        /// eases from the effect's base value of 0 up to 10 over 100 ms.
        /// </summary>
        private static Storyboard InitError()
        {
            var sbAnim = new DoubleAnimationUsingKeyFrames()
            {
                KeyFrames = new DoubleKeyFrameCollection()
                    {
                        new EasingDoubleKeyFrame(10, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(100))),
                    }
            };
            Storyboard.SetTargetProperty(sbAnim, new PropertyPath("(Effect).(DropShadowEffect.BlurRadius)"));
            // No FillBehavior is set, so the default HoldEnd keeps the blur at 10 until
            // OnHasErrorChanged removes the storyboard. No Completed handler is attached.
            var result = new Storyboard();
            result.Children.Add(sbAnim);
            sbAnim.Freeze();
            return result;
        }

        /// <summary>
        /// Same 750 ms pulse as the glow, played five times, so the hint lasts about 3750 ms before
        /// Completed fires.
        /// </summary>
        private static Storyboard InitHint()
        {
            var sbAnim = new DoubleAnimationUsingKeyFrames()
            {
                KeyFrames = new DoubleKeyFrameCollection()
                    {
                        new EasingDoubleKeyFrame(20, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0))),
                        new EasingDoubleKeyFrame(20, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(500))),
                        new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(750))),
                    }
            };
            Storyboard.SetTargetProperty(sbAnim, new PropertyPath("(Effect).(DropShadowEffect.BlurRadius)"));
            var result = new Storyboard()
            {
                FillBehavior = FillBehavior.Stop,
                RepeatBehavior = new RepeatBehavior(5),
                Children = { sbAnim }
            };
            result.Completed += StoryboardHintCompleted;
            sbAnim.Freeze();
            return result;
        }

        /// <summary>
        /// Identical timing to InitGlow; only the Completed handler differs, so each storyboard can
        /// remove itself.
        /// </summary>
        private static Storyboard InitSingleHint()
        {
            var sbAnim = new DoubleAnimationUsingKeyFrames()
            {
                KeyFrames = new DoubleKeyFrameCollection()
                    {
                        new EasingDoubleKeyFrame(20, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(0))),
                        new EasingDoubleKeyFrame(20, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(500))),
                        new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(750))),
                    }
            };
            Storyboard.SetTargetProperty(sbAnim, new PropertyPath("(Effect).(DropShadowEffect.BlurRadius)"));
            var result = new Storyboard()
            {
                FillBehavior = FillBehavior.Stop,
                Children = { sbAnim }
            };
            result.Completed += StoryboardSingleHintCompleted;
            sbAnim.Freeze();
            return result;
        }

        /// <summary>
        /// These are static initialisers that run after the Init methods are defined. Each
        /// storyboard instance is shared by all elements using this behavior.
        /// </summary>
        private static readonly Storyboard _storyboardGlow = InitGlow();
        private static readonly Storyboard _storyboardHasError = InitError();
        private static readonly Storyboard _storyboardHint = InitHint();
        private static readonly Storyboard _storyboardSingleHint = InitSingleHint();

        private static void StoryboardGlowCompleted(object sender, EventArgs e)
        {
            // The sender is the storyboard's root clock. Its timeline carries the target element
            // that OnGlowStateChanged recorded with Storyboard.SetTarget just before Begin.
            FrameworkElement fe = (FrameworkElement)Storyboard.GetTarget(((ClockGroup)sender).Timeline);
            // Remove works because Begin was called with isControllable set to true.
            _storyboardGlow.Remove(fe);
            // Setting None re-enters OnGlowStateChanged, which clears the Effect. With the default
            // two-way binding, this None can also reach a bound source.
            SetGlowState(fe, GlowState.None);
        }

        private static void StoryboardHintCompleted(object sender, EventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)Storyboard.GetTarget(((ClockGroup)sender).Timeline);
            _storyboardHint.Remove(fe);
            SetGlowState(fe, GlowState.None);
        }

        private static void StoryboardSingleHintCompleted(object sender, EventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)Storyboard.GetTarget(((ClockGroup)sender).Timeline);
            _storyboardSingleHint.Remove(fe);
            SetGlowState(fe, GlowState.None);
        }

        public enum GlowState
        {
            None,
            OK, Error, Hint, SingleHint, Warning
        }

        /// <summary>
        /// Defaults to None and binds two-way by default, so the resets made by the Completed
        /// handlers can flow back to a bound source.
        /// </summary>
        public static readonly DependencyProperty GlowStateProperty = DependencyProperty.RegisterAttached
            ( "GlowState", typeof(GlowState), typeof(GlowBehavior)
            , new FrameworkPropertyMetadata( GlowState.None, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
                                           , OnGlowStateChanged));
        public static GlowState GetGlowState(DependencyObject obj)
        {
            return (GlowState)obj.GetValue(GlowStateProperty);
        }

        public static void SetGlowState(DependencyObject obj, GlowState value)
        {
            obj.SetValue(GlowStateProperty, value);
        }

        private static void OnGlowStateChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A direct cast is used, so a target that is not a FrameworkElement throws here.
            // OnHasErrorChanged instead ignores such targets.
            FrameworkElement fe = (FrameworkElement)sender;
            switch ((GlowState)e.NewValue)
            {
                case GlowState.None:
                    fe.ClearValue(Control.EffectProperty);
                    break;
                case GlowState.OK:
                    // Each state gets a new DropShadowEffect with depth 0, which centres the
                    // shadow behind the element as a halo. It starts with blur 0 so the animation
                    // has a base value to return to.
                    fe.SetValue(Control.EffectProperty, new DropShadowEffect()
                    {
                        Color = Colors.Lime,
                        BlurRadius = 0,
                        ShadowDepth = 0
                    });
                    Storyboard.SetTarget(_storyboardGlow, fe);
                    // Passing true makes the storyboard controllable, which the later Remove(fe)
                    // call requires.
                    _storyboardGlow.Begin(fe, true);
                    break;
                case GlowState.Warning:
                    fe.SetValue(Control.EffectProperty, new DropShadowEffect()
                    {
                        Color = Colors.Orange,
                        BlurRadius = 0,
                        ShadowDepth = 0
                    });
                    Storyboard.SetTarget(_storyboardGlow, fe);
                    _storyboardGlow.Begin(fe, true);
                    break;
                // This state uses the one-shot glow storyboard, not the steady one reserved for
                // HasError, so the red pulse fades and the state resets to None.
                case GlowState.Error:
                    fe.SetValue(Control.EffectProperty, new DropShadowEffect()
                    {
                        Color = Colors.Red,
                        BlurRadius = 0,
                        ShadowDepth = 0
                    });
                    Storyboard.SetTarget(_storyboardGlow, fe);
                    _storyboardGlow.Begin(fe, true);
                    break;
                case GlowState.Hint:
                    fe.SetValue(Control.EffectProperty, new DropShadowEffect()
                    {
                        Color = Colors.DeepSkyBlue,
                        BlurRadius = 0,
                        ShadowDepth = 0
                    });
                    // Hint and SingleHint share the same colour; they differ only in using the
                    // five-times repeating storyboard versus the single pulse.
                    Storyboard.SetTarget(_storyboardHint, fe);
                    _storyboardHint.Begin(fe, true);
                    break;
                case GlowState.SingleHint:
                    fe.SetValue(Control.EffectProperty, new DropShadowEffect()
                    {
                        Color = Colors.DeepSkyBlue,
                        BlurRadius = 0,
                        ShadowDepth = 0
                    });
                    Storyboard.SetTarget(_storyboardSingleHint, fe);
                    _storyboardSingleHint.Begin(fe, true);
                    break;
                // Every defined GlowState value is handled above, so this branch is reached only
                // for a value cast from an undefined number.
                default:
                    break;
            }
        }

        /// <summary>
        /// Defaults to false and, unlike GlowState, has no two-way default, because this code never
        /// writes it back.
        /// </summary>
        public static readonly DependencyProperty HasErrorProperty = DependencyProperty.RegisterAttached
            ("HasError", typeof(bool), typeof(GlowBehavior)
            , new FrameworkPropertyMetadata(false, OnHasErrorChanged));

        public static bool GetHasError(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasErrorProperty);
        }

        public static void SetHasError(DependencyObject obj, bool value)
        {
            obj.SetValue(HasErrorProperty, value);
        }

        private static void OnHasErrorChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is FrameworkElement fe)
            {
                // On true, a red effect is installed and the holding error storyboard starts. On
                // false, the Effect is cleared and the storyboard is removed from the element.
                if (e.NewValue is bool b)
                {
                    if (b)
                    {
                        fe.SetValue(Control.EffectProperty, new DropShadowEffect()
                        {
                            Color = Colors.Red,
                            BlurRadius = 0,
                            ShadowDepth = 0
                        });
                        // No SetTarget is called here, so the animation resolves its property path
                        // against fe as the containing object passed to Begin.
                        _storyboardHasError.Begin(fe, true);
                    }
                    else
                    {
                        fe.ClearValue(Control.EffectProperty);
                        _storyboardHasError.Remove(fe);
                    }
                }
            }
        }

    }
}
