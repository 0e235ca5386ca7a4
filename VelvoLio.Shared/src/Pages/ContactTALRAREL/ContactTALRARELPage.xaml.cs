/*
 * Contact page whose tap handlers hand a phone number to the device dialer or open a prefilled
 * support email via Xamarin.Essentials. Both paths report failures as toast messages through the
 * IMessage service resolved from DependencyService.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelvoLio.Interface;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelvoLio.Shared.Pages.ContactTALRAREL
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactTALRARELPage : ContentPage
    {
        public ContactTALRARELPage()
        {
            // Builds the page from its compiled XAML markup.
            InitializeComponent();
        }
        private void call_Tapped(object sender, EventArgs e)
        {
            var phoneNumber = "+1 (555) 010-0100";
            try
            {
                // Open only shows the platform dialer with the number filled in; the user still
                // has to place the call.
                PhoneDialer.Open(phoneNumber);
            }
            catch (ArgumentNullException)
            {
                // Number was null or white space    
            }
            catch (FeatureNotSupportedException)
            {
                // Phone Dialer is not supported on this device.
                DependencyService.Get<IMessage>().ShowToastMessage("Calling is not supported on this device");
            }
            catch (Exception)
            {
                // Other error has occurred.
                DependencyService.Get<IMessage>().ShowToastMessage("Something went wrong");
            }
        }
        /// <summary>
        /// Event handlers must return void, so this is async void; awaiting SendEmail lets its own
        /// catch blocks deal with compose failures.
        /// </summary>
        private async void email_Tapped(object sender, EventArgs e)
        {
            var recipients = new List<string>();
            var recipient = "support@vendor.example";
            recipients.Add(recipient);
            var subject = "TALRAREL Support";
            var body = "Support from Bralevo";
            await SendEmail(subject, body, recipients);
        }
        private async Task SendEmail(string subject, string body, List<string> recipients)
        {
            try
            {
                // To takes the caller's recipient list, which here holds a single address.
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients,
                };
                // ComposeAsync opens the device's mail composer with these fields prefilled;
                // sending is left to the user.
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                // Email is not supported on this device
                DependencyService.Get<IMessage>().ShowToastMessage("Email is not supported on this device");
            }
            catch (Exception)
            {
                // Some other exception occurred
                DependencyService.Get<IMessage>().ShowToastMessage("Something went wrong");
            }
        }
    }
}
