/*
 * Keeps the list of ignored threats, which are the items held by an IWhitelist, and lets the user
 * add a path to it, clear all of it, or go back. The constructor checks its six dependencies and
 * builds a live, name-ordered collection of item view models projected from the whitelist items.
 * Add and delete-all go through the whitelist, and their outcome is reported through message
 * toasts. Back submits this view model to the workflow acceptor. Nothing here changes the ignored
 * collection directly, so whatever it shows comes from the projection over the whitelist items.
 */
namespace Suite.Client.Av.Presentation.ViewModels
{
   using System;
   using System.IO.Abstractions;
   using System.Linq;
   using System.Threading.Tasks;
   using Foundation.Annotations;
   using Foundation.Common.Collections;
   using Foundation.Sdk.Presentation.Dialogs;
   using Foundation.Sdk.Presentation.ViewModels;
   using Foundation.Sdk.Presentation.ViewModels.Commands;
   using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
   using Suite.Client.Presentation.ViewModels.Dialogs;
   using Suite.Client.Presentation.ViewModels.Toasts;
   using Suite.Client.Presentation.Workflows;
   using Suite.Common.Av.Communication;

   internal sealed class IgnoredThreatsViewModel : ViewModel, IIgnoredThreatsViewModel
   {
      private readonly IWhitelist                              m_whitelist;
      private readonly IMessageToastService                    m_messageToastService;
      private readonly ISystemDialogFactory                    m_systemDialogFactory;
      private readonly ICustomDialogPresenter                  m_customDialogPresenter;
      private readonly IFileSystem                             m_fileSystem;
      private readonly IWorkflowDataAcceptor                   m_workflowDataAcceptor;
      private readonly IPresentationCommand                    m_deleteAllIgnoredCommand;
      private readonly IPresentationCommand                    m_addToWhitelistCommand;
      private readonly IPresentationCommand                    m_backCommand;
      /// <summary>
      /// Projection of the whitelist items into item view models, exposed as the Ignored child
      /// collection.
      /// </summary>
      private readonly IObservableReadOnlyCollection<IIgnoredThreatItemViewModel> m_ignored;

      /// <summary>
      /// Initializes a new instance of the <see cref="IgnoredThreatsViewModel"/> class.
      /// </summary>
      /// <param name="whitelist">Whitelist, cannot be null.</param>
      /// <param name="messageToastService">Message toast service, cannot be null.</param>
      /// <param name="systemDialogFactory">System dialog factory, cannot be null.</param>
      /// <param name="customDialogPresenter">Custom dialog presenter, cannot be null.</param>
      /// <param name="fileSystem">File system, cannot be null.</param>
      /// <param name="workflowDataAcceptor"><see cref="IWorkflowDataAcceptor"/>, cannot be null.</param>
      public IgnoredThreatsViewModel( [NotNull] IWhitelist whitelist, [NotNull] IMessageToastService messageToastService,
                                      [NotNull] ISystemDialogFactory systemDialogFactory, [NotNull] ICustomDialogPresenter customDialogPresenter,
                                      [NotNull] IFileSystem fileSystem, [NotNull] IWorkflowDataAcceptor workflowDataAcceptor )
      {
         m_whitelist             = Check.NotNull( whitelist, nameof( whitelist ) );
         m_messageToastService   = Check.NotNull( messageToastService, nameof( messageToastService ) );
         m_systemDialogFactory   = Check.NotNull( systemDialogFactory, nameof( systemDialogFactory ) );
         m_customDialogPresenter = Check.NotNull( customDialogPresenter, nameof( customDialogPresenter ) );
         m_fileSystem            = Check.NotNull( fileSystem, nameof( fileSystem ) );
         m_workflowDataAcceptor  = Check.NotNull( workflowDataAcceptor, nameof( workflowDataAcceptor ) );
         // Each whitelist item becomes an IgnoredThreatItemViewModel that shares this class's
         // whitelist, toast service and file system. The second lambda gives the projection each
         // item's Cleanup call, and the result is ordered by Name.
         m_ignored = m_whitelist.Items.Select( item => new IgnoredThreatItemViewModel( item, m_whitelist, m_messageToastService, m_fileSystem ), vm => vm.Cleanup() )
                                .OrderBy( p => p.Name, true );

         // The task from OnAddToWhitelistAsync is discarded, so this command starts the add flow
         // without awaiting it, while the other two commands are AsyncCommands wrapping their
         // handlers.
         m_addToWhitelistCommand         = new DelegateCommand( () => _ = OnAddToWhitelistAsync() );
         m_deleteAllIgnoredCommand       = new AsyncCommand( OnDeleteAllIgnoredAsync );
         m_backCommand                   = new AsyncCommand( SubmitAsync );
      }

      /// <inheritdoc />
      public IPresentationCommand DeleteAllIgnoredCommand  => m_deleteAllIgnoredCommand;

      /// <inheritdoc />
      public IPresentationCommand AddToWhitelistCommand    => m_addToWhitelistCommand;

      /// <inheritdoc />
      public IPresentationCommand BackCommand              => m_backCommand;

      /// <inheritdoc />
      [Child]
      public IObservableReadOnlyCollection<IIgnoredThreatItemViewModel> Ignored => m_ignored;

      private async Task OnAddToWhitelistAsync()
      {
         IOpenFileDialog dialog = m_systemDialogFactory.CreateSystemOpenFileFolderDialog( WhitelistStrings.WhitelistItemAddExeTitle );
         // A cancelled or closed dialog ends the flow without any change or toast.
         if( !dialog.ShowDialog() )
         {
            return;
         }

         // Only the first selected path is used, even if the dialog returned more than one.
         string newPath = dialog.SelectedPaths.First();
         // The duplicate check ignores case, so "C:\Tools" and "c:\tools" count as the same entry.
         // A match shows the exists toast and adds nothing.
         if( m_whitelist.Items.Any( i => i.Location.Equals( newPath, StringComparison.OrdinalIgnoreCase ) ) )
         {
            m_messageToastService.Show(WhitelistStrings.WhitelistItemAddExistsText, false, "fragment");
            return;
         }

         // Any path that is not an existing file is stored as a Folder, including a path that no
         // longer exists.
         WhitelistElementType type = m_fileSystem.File.Exists( newPath ) ? WhitelistElementType.File : WhitelistElementType.Folder;
         // ConfigureAwait(false) lets the rest run off the calling context, and no UI work follows
         // the add here.
         await m_whitelist.AddAsync( new WhitelistElement( newPath, type ) ).ConfigureAwait( false );
      }

      private async Task OnDeleteAllIgnoredAsync()
      {
         // The reset toast appears only when RemoveAllAsync returns true. On false, for example
         // when nothing was removed, the user sees nothing.
         bool removed = await m_whitelist.RemoveAllAsync().ConfigureAwait( false );
         if( removed )
         {
            m_messageToastService.Show( WhitelistStrings.IgnoredThreatResetText, false, "fragment" );
         }
      }

      /// <summary>
      /// Back passes this whole view model as the workflow data instead of a single chosen value.
      /// </summary>
      private Task SubmitAsync()
         => m_workflowDataAcceptor.SubmitAsync( WorkflowData.From( this ) );
   }
}
