/*
 * Builds localized promotion content from service-discovery data. It picks the content variant for
 * the current language, copies its text fields with nulls turned into empty strings, and pairs
 * each action with its button text by id. The language code comes from a value provider that the
 * constructor fetches from the catalog and that each lookup reads. A separate helper downloads
 * image bytes and logs web errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Foundation.Common.Data;
using NLog;

namespace Foundation.Promotions.Configuration
{
    internal class PromotionContentConfiguration : IPromotionContentConfiguration
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The provider itself is stored, not its value, so its Value is read during each lookup.
        /// </summary>
        private readonly IValueProvider<string> _currentLanguageCode;

        public PromotionContentConfiguration(IValueProviderCatalog valueProviderCatalog)
        {
            Annotations.Check.NotNull(valueProviderCatalog, nameof(valueProviderCatalog));
            _currentLanguageCode = valueProviderCatalog.Get<string>("CurrentLanguageCode");
        }

        private static IEnumerable<PromotionAction> MergePromotionButtons(
            IEnumerable<ServiceDiscovery.Promotions.PromotionAction> cdmsActions,
            IReadOnlyCollection<ServiceDiscovery.Promotions.PromotionButton> cdmsButtons)
        {
            // Keys are button ActionIds; two buttons with the same ActionId make ToDictionary
            // throw ArgumentException.
            var buttonsById = cdmsButtons.ToDictionary(action => action.ActionId);
            // Output follows the order of cdmsActions. An action without a matching button gets
            // empty Text, so actions [1, 2] with buttons [1] give texts ["Save", ""]. The sequence
            // is lazy until the caller calls ToArray.
            foreach (var a in cdmsActions)
                yield return new PromotionAction()
                {
                    Id = a.Id,
                    Type = a.Type,
                    Text = buttonsById.TryGetValue(a.Id, out var button) ? button.Text : string.Empty,
                    BrowseToUrl = a.BrowseToUrl
                };
        }

        public Task<PromotionContent> GetLocalizedPromotionContentAsync(IReadOnlyCollection<ServiceDiscovery.Promotions.PromotionContent> cdmsPromotionContents, IReadOnlyCollection<ServiceDiscovery.Promotions.PromotionAction> cdmsActions, IReadOnlyCollection<ServiceDiscovery.Promotions.PromotionNotification> cdmsNotifications)
        {
            Annotations.Check.NotNull(cdmsPromotionContents, nameof(cdmsPromotionContents));
            Annotations.Check.NotNull(cdmsActions, nameof(cdmsActions));
            var cdmsPromotionContent = FindPromotionContent(cdmsPromotionContents);
            // The work is synchronous, so the result is wrapped in an already-completed task.
            return Task.FromResult(new PromotionContent
            {
                Title = cdmsPromotionContent?.Title ?? string.Empty,
                Subtitle = cdmsPromotionContent?.Subtitle ?? string.Empty,
                Description = cdmsPromotionContent?.Description ?? string.Empty,
                Footer = cdmsPromotionContent?.Footer ?? string.Empty,
                Actions = MergePromotionButtons(cdmsActions, cdmsPromotionContent?.Actions ?? Array.Empty<ServiceDiscovery.Promotions.PromotionButton>()).ToArray(),
                Notifications = cdmsNotifications.Select(p =>
                    new PromotionNotification
                    {
                        Title = p.Title ?? string.Empty,
                        Subtitle = p.Subtitle ?? string.Empty
                    }).ToArray()
            });
        }

        /// <summary>
        /// Returns the variant whose LanguageCode equals the current language ignoring case, else
        /// the last variant with a null or empty code, else the first variant. An empty sequence
        /// yields null, which the caller treats as empty content.
        /// </summary>
        private ServiceDiscovery.Promotions.PromotionContent FindPromotionContent(IEnumerable<ServiceDiscovery.Promotions.PromotionContent> cdmsPromotionContents)
        {
            ServiceDiscovery.Promotions.PromotionContent cdmsFirstContent = null;
            ServiceDiscovery.Promotions.PromotionContent cdmsInvariantContent = null;

            foreach (var cdmsPromotionContent in cdmsPromotionContents)
            {
                // For example, with current code "fr" and variants "en", "", "de", none match, so
                // the loop ends and the "" variant is returned.
                if (_currentLanguageCode.Value.Equals(cdmsPromotionContent.LanguageCode, StringComparison.OrdinalIgnoreCase))
                    return cdmsPromotionContent;

                // The first variant is kept only as the final fallback after an exact match and an
                // invariant variant.
                if (cdmsFirstContent == null)
                    cdmsFirstContent = cdmsPromotionContent;

                if (string.IsNullOrEmpty(cdmsPromotionContent.LanguageCode))
                    cdmsInvariantContent = cdmsPromotionContent;
            }

            return cdmsInvariantContent ?? cdmsFirstContent;
        }

        private static async Task<byte[]> DownloadImageAsync(Uri imageUri)
        {
            try
            {
                // The WebClient is disposed after the awaited download completes.
                using (var wc = new WebClient())
                    return await wc.DownloadDataTaskAsync(imageUri).ConfigureAwait(false);
            }
            catch (WebException ex)
            {
                Logger.Warn(ex, "Error downloading image " + imageUri);
                return null;
            }
        }
    }
}
