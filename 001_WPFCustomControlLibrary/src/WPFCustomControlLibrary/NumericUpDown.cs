/*
 * Provides a WPF numeric spinner whose double Value is edited through a templated text box and two
 * repeat buttons. OnApplyTemplate wires the text box's keyboard, text, focus and wheel events and
 * the buttons' clicks. Each user-driven change ends in the private SetValue(double), which snaps
 * and clamps through CoerceValue, stores Value and calls UpdateUI to rewrite the text. Typed text
 * becomes a number in ParseText: on lost focus, on Return, or on every edit when SetValueDirect is
 * true. The _isParsingDirect flag links ParseText's direct path with UpdateUI, so the box is not
 * rewritten while the user types.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace WPFCustomControlLibrary
{
    /// <summary>
    /// These attributes declare the parts a control template may supply. Their names must match the
    /// PART_ constants below for OnApplyTemplate to find them, and a missing part is simply
    /// skipped.
    /// </summary>
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplatePart(Name = ElementButtonUp, Type = typeof(RepeatButton))]
    [TemplatePart(Name = ElementButtonDown, Type = typeof(RepeatButton))]
    [TemplatePart(Name = ElementTextBox, Type = typeof(TextBox))]
    public class NumericUpDown : ContentControl
    {
        // Element name constants
        private const string ElementButtonUp = "PART_ButtonUp";
        private const string ElementButtonDown = "PART_ButtonDown";
        private const string ElementTextBox = "PART_TextBox";

        // Fields
        private RepeatButton _buttonUp;
        private RepeatButton _buttonDown;
        private TextBox _textBox;
        /// <summary>
        /// True only while TextBoxTextChanged runs ParseText, so UpdateUI leaves the text as typed
        /// instead of replacing it mid-edit.
        /// </summary>
        private bool _isParsingDirect;

        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty IsSnapToStepProperty;
        public static readonly DependencyProperty StepProperty;
        public static readonly DependencyProperty IsHexProperty;
        public static readonly DependencyProperty StringFormatProperty;
        public static readonly DependencyProperty IsReadOnlyProperty;
        public static readonly DependencyProperty CharacterCasingProperty;
        public static readonly DependencyProperty PrefixProperty;
        public static readonly DependencyProperty SuffixProperty;
        public static readonly DependencyProperty SetValueDirectProperty;

        static NumericUpDown()
        {
            // Value binds two-way by default and pushes to its source on every change.
            // ValueCoerceValue snaps and clamps it before it is stored, and ValuePropertyChanged
            // then refreshes the text.
            ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumericUpDown), new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValuePropertyChanged, ValueCoerceValue, false, UpdateSourceTrigger.PropertyChanged));
            // Minimum, Maximum, Step and IsSnapToStep have no change callbacks. A new bound or
            // step therefore applies the next time Value is set, not to the current Value.
            MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(NumericUpDown), new PropertyMetadata((double)0));
            MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(NumericUpDown), new PropertyMetadata((double)100));
            IsSnapToStepProperty = DependencyProperty.Register("IsSnapToStep", typeof(bool), typeof(NumericUpDown), new PropertyMetadata(true));
            StepProperty = DependencyProperty.Register("Step", typeof(double), typeof(NumericUpDown), new PropertyMetadata((double)1));
            // These four properties re-render the text box through the static UpdateUI when they
            // change.
            IsHexProperty = DependencyProperty.Register("IsHex", typeof(bool), typeof(NumericUpDown), new PropertyMetadata(false, UpdateUI));
            StringFormatProperty = DependencyProperty.Register("StringFormat", typeof(string), typeof(NumericUpDown), new PropertyMetadata(null, UpdateUI));
            IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(NumericUpDown), new PropertyMetadata(false, UpdateUI));
            CharacterCasingProperty = DependencyProperty.Register("CharacterCasing", typeof(CharacterCasing), typeof(NumericUpDown), new PropertyMetadata(CharacterCasing.Normal, UpdateUI));
            PrefixProperty = DependencyProperty.Register("Prefix", typeof(string), typeof(NumericUpDown), new PropertyMetadata(null));
            SuffixProperty = DependencyProperty.Register("Suffix", typeof(string), typeof(NumericUpDown), new PropertyMetadata(null));

            // When true, the number is parsed on every text edit rather than only on lost focus or
            // Return.
            SetValueDirectProperty = DependencyProperty.Register("SetValueDirect", typeof(bool), typeof(NumericUpDown), new PropertyMetadata(false));

            // Makes WPF look up the default style keyed by this type, which supplies the template
            // holding the PART_ elements.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        }

        public override void OnApplyTemplate()
        {
            _textBox = (GetTemplateChild(ElementTextBox) as TextBox);
            if (_textBox != null)
            {
                _textBox.TextChanged += TextBoxTextChanged;
                _textBox.LostFocus += TextBoxOnLostFocus;
                _textBox.PreviewKeyDown += NewNumericUpDownPreviewKeyDown;
                _textBox.PreviewTextInput += NewNumericUpDownPreviewTextInput;
                _textBox.PreviewMouseWheel += NewNumericUpDownPreviewMouseWheel;
            }
            _buttonUp = (GetTemplateChild(ElementButtonUp) as RepeatButton);
            if (_buttonUp != null)
            {
                // Button steps go through SetValue(double), so they are snapped and clamped like
                // any other input and are ignored while IsReadOnly is set.
                _buttonUp.Click += (s, e) => { if (!IsReadOnly) SetValue(Value + Step); };
            }
            _buttonDown = (GetTemplateChild(ElementButtonDown) as RepeatButton);
            if (_buttonDown != null)
            {
                _buttonDown.Click += (s, e) => { if (!IsReadOnly) SetValue(Value - Step); };
            }

            // Renders the current Value into the newly found text box, which did not exist when
            // Value was last set.
            UpdateUI();
            base.OnApplyTemplate();
        }


        private void TextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            // The try/finally clears the flag even if parsing or coercion throws; otherwise later
            // UpdateUI calls would never refresh the text.
            if (SetValueDirect)
            {
                _isParsingDirect = true;
                try
                {
                    ParseText();
                }
                finally
                {
                    _isParsingDirect = false;
                }
            }
        }

        private void TextBoxOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            ParseText();
        }

        /// <summary>
        /// Reads the longest leading part of the text that parses and passes it to SetValue. Text
        /// with no valid prefix, including empty text, yields 0, which coercion then clamps into
        /// range.
        /// </summary>
        private void ParseText()
        {
            if (_textBox != null)
            {
                double value = 0;
                int i = 0;
                if (IsHex)
                {
                    // The hex branch grows the prefix one character at a time while it parses and
                    // keeps the last success. For "1Fz": "1" gives 1, "1F" gives 31, and "1Fz"
                    // fails, so 31 is used.
                    ulong result;
                    while (_textBox.Text.Length > i &&
                           ulong.TryParse(_textBox.Text.Substring(0, i = i + 1), NumberStyles.HexNumber, CultureInfo.CurrentCulture, out result))
                    {
                        value = result;
                    }
                }
                else
                {
                    // The decimal branch lets a negative sign or decimal separator through without
                    // parsing, because a lone "-" does not parse; value then keeps the previous
                    // result, 0 at the start. For "12.5x" with a "." separator: 1, 12, the "."
                    // keeps 12, "12.5" gives 12.5, and "x" stops the loop.
                    double result = 0;
                    while (_textBox.Text.Length > i
                           && (((_textBox.Text.Substring(i, 1) == CultureInfo.CurrentCulture.NumberFormat.NegativeSign || _textBox.Text.Substring(i, 1) == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                               || double.TryParse(_textBox.Text.Substring(0, i + 1), NumberStyles.Float, CultureInfo.CurrentCulture, out result)))
                    {
                        value = result;
                        i++;
                    }
                }
                // With Step 1 and snapping on, 12.5 becomes Math.Round(12.5) = 12, since
                // Math.Round rounds halves to even.
                SetValue(value);
            }
        }

        private void NewNumericUpDownPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsReadOnly)
            {
                // Keys are not marked handled, so the text box still processes them after the step
                // or parse.
                switch (e.Key)
                {
                    case Key.Up:
                        SetValue(Value + Step);
                        break;
                    case Key.Down:
                        SetValue(Value - Step);
                        break;
                    case Key.Return:
                        ParseText();
                        break;
                }
            }
        }

        private void NewNumericUpDownPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                // Non-hex input may be a digit, the culture's decimal separator or its negative
                // sign. Regex.IsMatch looks for a match anywhere in e.Text, and any other input is
                // swallowed.
                string validInputText = IsHex ? @"[0-9a-fA-F]" : string.Format("[0-9]|{0}|{1}", Regex.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), CultureInfo.CurrentCulture.NumberFormat.NegativeSign);

                if (Regex.IsMatch(e.Text, validInputText))
                {
                    // A second separator is refused: if one exists and the caret is not at the
                    // start, the caret jumps to just after the existing one instead. With "12.5"
                    // and the caret at 4, typing "." moves the caret to 3.
                    if (e.Text.Equals(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                    {
                        if (textBox.SelectionStart > 0 &&
                            textBox.Text.Contains(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
                        {
                            textBox.SelectionStart = textBox.Text.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, StringComparison.Ordinal) + 1;
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        // The negative sign follows the same rule, so a second one cannot be
                        // entered past the first position.
                        if (e.Text.Equals(CultureInfo.CurrentCulture.NumberFormat.NegativeSign))
                        {
                            if (textBox.SelectionStart > 0 &&
                                textBox.Text.Contains(CultureInfo.CurrentCulture.NumberFormat.NegativeSign))
                            {
                                textBox.SelectionStart = textBox.Text.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NegativeSign, StringComparison.Ordinal) + 1;
                                e.Handled = true;
                            }
                        }
                    }
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        private void NewNumericUpDownPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The wheel changes the value only when the sender is a TextBoxEx whose
            // IsSelectionActive is true; a positive Delta steps up.
            if (sender is TextBoxEx textbox)
            {
                if (textbox.IsSelectionActive)
                {
                    if (!IsReadOnly)
                    {
                        SetValue(e.Delta > 0 ? Value + Step : Value - Step);
                    }
                }
            }
            // The wheel event is marked handled in every case, so it does not scroll a parent even
            // when no step is made.
            e.Handled = true;
        }

        // Value
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static object ValueCoerceValue(DependencyObject dependencyObject, object baseValue)
        {
            NumericUpDown numericUpDown = (NumericUpDown)dependencyObject;
            return numericUpDown.CoerceValue((double)(baseValue));
        }

        /// <summary>
        /// Snaps to the nearest multiple of Step, then clamps to Minimum..Maximum, so a bound that
        /// is not a multiple of Step can be returned. With Step 5, a range of 0 to 100 and an input
        /// of 103: 103/5 = 20.6 rounds to 21, giving 105, which is clamped to 100.
        /// </summary>
        private double CoerceValue(double valueToCoerce)
        {
            if (IsSnapToStep)
            {
                valueToCoerce = (Math.Round(valueToCoerce / Step) * Step);
            }
            valueToCoerce = Math.Max(Minimum, Math.Min(Maximum, valueToCoerce));
            return valueToCoerce;
        }

        private static void ValuePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            NumericUpDown numericUpDown = (NumericUpDown)dependencyObject;
            // Runs for changes from bindings or the Value setter. It passes the new value through
            // SetValue(double), which coerces it again and refreshes the text.
            numericUpDown.SetValue((double)dependencyPropertyChangedEventArgs.NewValue);
        }


        // Minimum
        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        // Maximum
        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        // IsSnapToStep
        public bool IsSnapToStep
        {
            get => (bool)GetValue(IsSnapToStepProperty);
            set => SetValue(IsSnapToStepProperty, value);
        }

        // Step
        public double Step
        {
            get => (double)GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }

        // IsHex
        public bool IsHex
        {
            get => (bool)GetValue(IsHexProperty);
            set => SetValue(IsHexProperty, value);
        }

        // StringFormat
        public string StringFormat
        {
            get => (string)GetValue(StringFormatProperty);
            set => SetValue(StringFormatProperty, value);
        }

        private static void UpdateUI(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            NumericUpDown numericUpdDown = (NumericUpDown)(dependencyObject);
            numericUpdDown.UpdateUI();
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public CharacterCasing CharacterCasing
        {
            get => (CharacterCasing)GetValue(CharacterCasingProperty);
            set => SetValue(CharacterCasingProperty, value);
        }

        public string Prefix
        {
            get => (string)GetValue(PrefixProperty);
            set => SetValue(PrefixProperty, value);
        }

        public string Suffix
        {
            get => (string)GetValue(SuffixProperty);
            set => SetValue(SuffixProperty, value);
        }

        public bool SetValueDirect
        {
            get => (bool)GetValue(SetValueDirectProperty);
            set => SetValue(SetValueDirectProperty, value);
        }

        /// <summary>
        /// The common path for user-driven changes: it coerces explicitly as well as through the
        /// coercion callback, then re-renders the text.
        /// </summary>
        private void SetValue(double value)
        {
            Value = CoerceValue(value);
            UpdateUI();
        }

        private void UpdateUI()
        {
            if (_textBox != null)
            {
                _textBox.CharacterCasing = CharacterCasing;
                _textBox.IsReadOnly = IsReadOnly;
                if (!_isParsingDirect)
                {
                    // Hex shows the value cast to ulong, formatted with StringFormat or "X" by
                    // default. Decimal uses StringFormat, and a null format gives the general
                    // format.
                    _textBox.Text = (IsHex ? ((ulong)Value).ToString(StringFormat ?? "X", CultureInfo.CurrentCulture) : Value.ToString(StringFormat, CultureInfo.CurrentCulture));
                }
            }
        }
    }
}
