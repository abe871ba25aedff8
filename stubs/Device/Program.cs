// The device stand-in's start: does the phone platform's part (the guides' base URL, the tips host
// reached through the proxy setting), loads the app, then shows the visible page after each command
// read from standard input.
using System;
using System.IO;
using Device;
using Nortabex.XAML.Guides;
using StandIn;
using Xamarin.Forms;

DependencyService.Register<IBaseUrl, BaseUrl>();
using var tipsHost = new TipsHost(Path.Combine(AppContext.BaseDirectory, "TipsHost"));
// Default HttpClient requests then go to the local folder instead.
tipsHost.UseAsProxy();

var phone = new Phone(Console.ReadLine, Console.Out);
phone.Start();
string command = "";
do
{
    try
    {
        if (!phone.Do(command))
            break;
        phone.Screen();
    }
    catch (InvalidOperationException e)
    {
        Console.WriteLine(e.Message);
    }
    Console.Write("> ");
}
while ((command = Console.ReadLine()) != null);

namespace Device
{
    /// <summary>The platform's IBaseUrl: the folder of the guide pages (the app's assets on a phone).</summary>
    public class BaseUrl : IBaseUrl
    {
        public string Get() => new Uri(Path.Combine(AppContext.BaseDirectory, "Guides") + "/").AbsoluteUri;
    }
}
