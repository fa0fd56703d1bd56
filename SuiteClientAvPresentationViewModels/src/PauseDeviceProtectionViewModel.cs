/*
 * Offers three fixed lengths of time for pausing device protection and tracks which one the user
 * has chosen. The terms are built once in the constructor, so the same instances back Options, the
 * default selection and cleanup.
 */
namespace Suite.Client.Av.Presentation.ViewModels
{
   using System;
   using System.Collections.Generic;
   using System.Linq;
   using System.Threading;
   using Foundation.Sdk.Presentation.ViewModels;

   internal sealed class PauseDeviceProtectionViewModel : ViewModel, IPauseDeviceProtectionViewModel
   {
      private readonly List<IScheduleTermViewModel> m_options;
      private IScheduleTermViewModel                m_selectedOption;

      /// <summary>
      /// Initializes a new instance of the <see cref="PauseDeviceProtectionViewModel"/> class.
      /// </summary>
      public PauseDeviceProtectionViewModel()
      {
         // ToList fixes the instances, because each new enumeration of the ScheduleTerms iterator
         // would create new view models that OnCleanup would never reach.
         m_options        = ScheduleTerms().ToList();
         // The default is the one-hour term, the first one yielded and the only one created with
         // preSelect true.
         m_selectedOption = m_options.First();
      }

      /// <inheritdoc />
      public IEnumerable<IScheduleTermViewModel> Options => m_options;

      /// <inheritdoc />
      public IScheduleTermViewModel SelectedOption
      {
         get => m_selectedOption;
         set => SetProperty( ref m_selectedOption, value );
      }

      /// <inheritdoc />
      protected override void OnCleanup() => m_options.ForEach( item => item.Cleanup() );

      private static IEnumerable<IScheduleTermViewModel> ScheduleTerms()
      {
         yield return new ScheduleTermViewModel( PauseDeviceProtectionViewModelStrings.PauseOptionOneHour, "one", TimeSpan.FromHours( 1 ), preSelect: true );
         yield return new ScheduleTermViewModel( PauseDeviceProtectionViewModelStrings.PauseOptionOneDay, "twoFour", TimeSpan.FromHours( 24 ), preSelect: false );
         // Timeout.InfiniteTimeSpan, which is minus one millisecond, stands for a pause with no
         // fixed length that lasts until restart.
         yield return new ScheduleTermViewModel( PauseDeviceProtectionViewModelStrings.PauseOptionUntilRestart, "restart", Timeout.InfiniteTimeSpan, preSelect: false );
      }
   }
}
