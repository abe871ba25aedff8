/*
 * Downloads the tip categories as JSON and keeps them in one shared instance for the whole app. It
 * also tracks whether any loaded tip id is missing from the comma-separated seen ids stored in
 * Settings. ReloadTips replaces Categories and then sets NewTipsAvailable, and that property's
 * change event is how listeners learn a load has finished. Setting the property to false merges
 * the loaded ids into the stored seen list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Nortabex.Helper;
using Nortabex.XAML.Tips.Model;

namespace Nortabex.Globals
{
    public class TipsSingleton : INotifyPropertyChanged
    {
        /// <summary>
        /// One HttpClient is shared by every load.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();
        /// <summary>
        /// Stays null until the first ReloadTips finishes.
        /// </summary>
        private bool? newTipsAvailable;

        public static TipsSingleton Instance { get; } = new TipsSingleton();

        public event PropertyChangedEventHandler PropertyChanged;

        public List<TipCategory> Categories { get; set; }

        public bool? NewTipsAvailable
        {
            get
            {
                return newTipsAvailable;
            }
            set
            {
                newTipsAvailable = value;
                if (value == false)
                {
                    // Adds to the seen ids, so that a failed download forgets none of them
                    Settings.SeenTips = string.Join(",", SeenTipIds().Union(LoadedTipIds()));
                }
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NewTipsAvailable)));
            }
        }

        /// <summary>
        /// Callers can't await this method, so they learn it is done through PropertyChanged, which
        /// fires after Categories is set. Any download or parse error gives an empty list, so
        /// Categories is not null after a load and NewTipsAvailable then becomes false.
        /// </summary>
        public async void ReloadTips()
        {
            List<TipCategory> categories;
            try
            {
                string json = await httpClient.GetStringAsync(Lang.Lang.tipsSourceUrl);
                categories = JsonConvert.DeserializeObject<List<TipCategory>>(json) ?? new List<TipCategory>();
            }
            catch (Exception)
            {
                categories = new List<TipCategory>();
            }

            Categories = categories;
            var seenTipIds = SeenTipIds();
            // Example: with seen ids 3,5 and loaded ids 3,5,7 the result is true. With loaded id 3
            // only it is false, and the setter then stores 3 and 5.
            NewTipsAvailable = LoadedTipIds().Any(id => !seenTipIds.Contains(id));
        }

        private IEnumerable<int> LoadedTipIds()
        {
            // A null Categories or a null Tips list counts as no ids. An id repeated across
            // categories stays repeated, which changes neither Any nor Union.
            return (Categories ?? new List<TipCategory>())
                .SelectMany(category => category.Tips ?? new List<Tip>())
                .Select(tip => tip.Id);
        }

        private static HashSet<int> SeenTipIds()
        {
            // Empty entries from doubled commas are dropped, but a non-numeric entry makes
            // int.Parse throw.
            return new HashSet<int>(Settings.SeenTips
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(int.Parse));
        }
    }
}
