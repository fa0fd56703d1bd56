/*
 * Builds, as a lazily evaluated sequence, the tracking definitions for the Av view models. Each
 * yielded entry names one view-model interface, sometimes with a lambda that reads a value from
 * it, and chains Track calls that each register an action string. Some tracks are bound to a
 * property of the view model and derive their notes from that property's value. Each enumeration
 * re-runs the whole chain of For and Track calls.
 */
using System;
using System.Collections.Generic;
using Foundation.Composition;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Dialogs;

namespace Suite.Client.Av.Presentation
{
    internal sealed partial class AvPresentationTrackingDefinitions : IContainerScopeService
    {
        /// <summary>
        /// Because this is an iterator, nothing runs until the sequence is enumerated. The eight
        /// entries then come out in the order written.
        /// </summary>
        public IEnumerable<ViewModelTrackingDefinition> GetEnumerator()
        {
            yield return TrackingDefinition.For<IReportFalsePositiveDialogViewModel>( vm => vm.ErrorMessage )
                .Track( builder => builder.Action( "EvtClk_Cmd_Retry" ) )
                .Track( builder => builder.Action( "EvtClk_Cmd_Submit" ) )
                .Track( builder => builder.Action( "EvtClk_Cmd_Cancel" ) );

            yield return TrackingDefinition.For<IThreatDetailsDialogViewModel>( vm => vm.Title )
                .Track( builder => builder.Action( "EvtClk_Cmd_ReportFalsePositive" ) )
                .Track( builder => builder.Action( "EvtClk_Cmd_Close" ) );

            // This entry has no selector. Its single action records the item's Name as its notes.
            yield return TrackingDefinition.For<IIgnoredThreatItemViewModel>()
                .Track( builder => builder.Action( "EvtClk_Cmd_Ignore" ).Notes( vm => vm.Name ) );

            // This selector and the next two read a collection's Count. Ignored, Quarantined and
            // Activities must therefore be non-null whenever the selector runs.
            yield return TrackingDefinition.For<IIgnoredThreatsViewModel>( vm => vm.Ignored.Count )
                .Track( builder => builder.Action( "EvtClk_Cmd_SortOptions" ) )
                .Track( builder => builder.Action( "EvtClk_Cmd_ApplySortOption" ) )
                .Track( builder => builder.Action( "EvtClk_Cmd_SortDirection" ) );

            yield return TrackingDefinition.For<IQuarantineViewModel>( vm => vm.Quarantined.Count )
                .Track( builder => builder.Action( "EvtClk_Cmd_ScrollUp" ) )
                .Track( builder => builder.Action( "EvtClk_Cmd_ScrollDown" ) )
                .Track( builder => builder.Action( "EvtClk_Cmd_Remove" ) );

            yield return TrackingDefinition.For<IActivityViewModel>( vm => vm.Activities.Count )
                .Track( builder => builder.Action( "EvtClk_Cmd_Filter" ) );

            // There are two tracks here: a plain action for the toggle command, and one bound to
            // IsExpanded whose notes are the property value itself.
            yield return TrackingDefinition.For<IAvDashboardCardViewModel>()
                .Track( builder => builder.Action( "EvtClk_Cmd_ToggleExpansion" ) )
                .Track( builder => builder.Property( vm => vm.IsExpanded ).Action( "EvtClk_Cmd_ExpansionChanged" ).Notes( value => value ) );

            // Term's notes are the string form of its Key, while Time's value is passed through
            // unchanged.
            yield return TrackingDefinition.For<IScheduleScanSettingsContentViewModel>()
                .Track( builder => builder.Property( vm => vm.Term ).Action( "EvtClk_Cmd_QuickScanSelectionChanged" ).Notes( value => value.Key.ToString() ) )
                .Track( builder => builder.Property( vm => vm.Time ).Action( "EvtClk_Cmd_QuickScanRunAtSelectionChanged" ).Notes( value => value ) );
        }

    }
}
