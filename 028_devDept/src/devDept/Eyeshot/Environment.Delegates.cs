using System;
using devDept.Eyeshot.Entities;
using devDept.Graphics;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        #region Events

        /// <summary>
        /// Represents the method that will be called for the ProgressChanged event  
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

        /// <summary>
        /// Represents the method that will be called for the ViewChanged event  
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        public delegate void ViewChangedEventHandler(object sender, ViewChangedEventArgs e);

        #region Events to update selection panel

        /// <summary>
        /// Represents the method that will be called for the SelectionChanged event  
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

        #endregion

        #region Events to for design time support

        /// <summary>
        /// Represents the method that will be called for the DesignTimeFunc event.<br/>
        /// </summary>
        public delegate void DesignTimeFuncHandler();

        #endregion

        #region Error Event

        /// <summary>
        /// Represents the method that will be called for the Error event.<br/>
        /// </summary>
        public delegate void ErrorEventHandler(object sender, ErrorOccurredEventArgs args);

        #endregion

        #region Camera events

        /// <summary>
        /// Represents the method that will be called for the CameraMove event.<br/>
        /// </summary>
        public delegate void CameraMoveEventHandler(object sender, CameraMoveEventArgs e);

        #endregion

        #region Work events

        /// <summary>
        /// Represents the method that will be called for the WorkCompleted event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        public delegate void WorkCompletedEventHandler(object sender, WorkCompletedEventArgs e);

        /// <summary>
        /// Represents the method that will be called for the WorkCancelled event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        public delegate void WorkCancelledEventHandler(object sender, WorkUnitEventArgs e);

        /// <summary>
        /// Represents the method that will be called for the WorkFailed event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event args.</param>
        public delegate void WorkFailedEventHandler(object sender, WorkFailedEventArgs e);

        #endregion

        #region Navigation Timer

        /// <summary>
        /// Represents the timed method that will be called while navigating.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event args</param>
        public delegate void NavigationTimerHandler(object sender, EventArgs e);

        #endregion

        #region Rendering
        /// <summary>
        /// Called for an entity drawn in the transparent pass, with the render data and the wire
        /// attributes used to draw it.
        /// </summary>
        public delegate void DrawTransparentEntityRenderedDelegate(RenderParams gfxData, Entity ent, GfxAttributesWire attributes);
        /// <summary>
        /// Called to draw one entity for selection, with the parameters of that selection pass.
        /// </summary>
        public delegate void DrawForSelectionEntityDelegate(Entity ent, GfxDrawForSelectionParams data);
        /// <summary>
        /// T must be DrawEntitiesParams or a type derived from it, so a handler written for a
        /// derived parameter set cannot be passed where a handler for the base type is expected.
        /// </summary>
        public delegate void drawCallback<T>(T myParams) where T : DrawEntitiesParams;
        /// <summary>
        /// Only entity types can close this delegate, because the constraint binds T to Entity; the
        /// parameter carries T inside DrawForSelectionParams, not T itself.
        /// </summary>
        public delegate void drawForSelectionCallback<T>(DrawForSelectionParams<T> myParams) where T : Entity;
        #endregion
        #endregion

        #region enum

        /// <summary>
        /// Which eye a stereo view is drawn for; Center takes neither offset. Members keep default
        /// values from zero, so reordering them changes any stored or compared integer value.
        /// </summary>
        public enum CameraEyePosType { Left, Right, Center };

        /// <summary>
        /// How deep a selection reaches in an assembly tree: the branch, or the leaf under it. As
        /// above, the member order fixes the integer values.
        /// </summary>
        public enum assemblySelectionType { Branch, Leaf };


        #endregion
    }
}
