/*
 * Checks an Entry's text on every change: it sets the read-only IsValid property to whether the
 * text is non-empty and uses only letters, digits, underscores and hyphens, and it turns the text
 * red when the check fails. OnAttachedTo hooks the handler and OnDetachingFrom unhooks it.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace VelvoLio.Shared.Behaviors
{
    public class UserIdValidatorBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Created read-only so bindings can read IsValid while only this behavior's private setter
        /// can change it.
        /// </summary>
        static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly("IsValid", typeof(bool), typeof(UserIdValidatorBehavior), false);

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            private set { SetValue(IsValidPropertyKey, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
            base.OnAttachedTo(bindable);
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = (Entry)sender;
            IsValid = IsValidUserId(entry.Text);
            entry.TextColor = IsValid ? Color.Default : Color.Red;
        }

        bool IsValidUserId(string strIn)
        {
            // This check is needed because the pattern's * quantifier would accept an empty
            // string.
            if (string.IsNullOrEmpty(strIn))
            {
                return false;
            }

            try
            {
                // Matches: a-z, A-Z, 0-9, hyphen and underscore
                return Regex.IsMatch(strIn, userIdRegex,
                    RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            }
            catch (RegexMatchTimeoutException)
            {
                // A match that runs past the 250 ms timeout counts as invalid.
                return false;
            }
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private const string userIdRegex = @"^[a-zA-Z0-9_-]*$";
    }
}
