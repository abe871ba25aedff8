/*
 * Lets the user choose how to share a piece of text. An action sheet on the current main page
 * offers a Facebook option, which opens the given URL, and a general option, which passes the text
 * to the platform share dialog. GetTapToshareRecoginzer wraps that same flow in a tap handler that
 * can be attached to any view.
 */
using Nortabex.Lang;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Nortabex.Helper
{
    public static class ShareUtils
    {
        public async static Task ShareText(string text, string fbUrl)
        {
            var choice = await Application.Current.MainPage.DisplayActionSheet(Lang.Lang.shareThroughPrompt, Lang.Lang.shareCancel, null, Lang.Lang.shareThroughFacebook, Lang.Lang.shareThroughOthers);
            // Cancel, or dismissing the sheet, matches neither label, so nothing happens.
            if (choice == Lang.Lang.shareThroughFacebook)
            {
                await Launcher.OpenAsync(fbUrl);
            }
            else if (choice == Lang.Lang.shareThroughOthers)
            {
                // The text goes to the system share sheet, whose title comes from the localized
                // resources.
                var request = new ShareTextRequest
                {
                    Text = text,
                    Title = Lang.Lang.shareTitleText
                };
                await Share.RequestAsync(request);
            }
        }

        public static TapGestureRecognizer GetTapToshareRecoginzer(string textToShare, string fbUrl)
        {
            TapGestureRecognizer tapRecognizer = new TapGestureRecognizer();
            // The handler is an async lambda, so the tap event does not wait for sharing to
            // finish.
            tapRecognizer.Tapped += async (s, e) =>
            {
                await ShareText(textToShare, fbUrl);
            };
            return tapRecognizer;
        }
    }
}
