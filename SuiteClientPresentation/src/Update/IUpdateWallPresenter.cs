/*
 * Presents UpdateWall values. CanPresent answers whether a given wall is accepted, Present shows
 * it through an IWorkflowNavigator, and UpdateWallRequested hands a wall to listeners inside
 * ValueEventArgs.
 */
using Foundation.Common;
using Foundation.Promotions;
using Foundation.Sdk.Presentation.ViewModels.Navigation.Workflows;
using System;

namespace Suite.Client.Presentation.Update
{
    internal interface IUpdateWallPresenter
    {
        event EventHandler<ValueEventArgs<UpdateWall>> UpdateWallRequested;

        bool CanPresent(UpdateWall updateWall);

        /// <summary>
        /// The navigator is supplied on each call rather than held by the presenter contract.
        /// </summary>
        void Present(IWorkflowNavigator workflowNavigator, UpdateWall updateWall);
    }
}
