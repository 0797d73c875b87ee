using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    /// <summary>
    /// The environment of 2D drawings: sheets holding views of a design.
    /// </summary>
    public class Drawings : Environment
    {
        /// <summary>
        /// Gets the sheets of the drawings.
        /// </summary>
        public SheetKeyedCollection Sheets { get; } = new SheetKeyedCollection();

        /// <summary>
        /// Gets or sets the sheet being shown; null when there is none.
        /// </summary>
        public Sheet ActiveSheet { get; set; }

        /// <summary>
        /// Draws the scene of the active viewport.
        /// </summary>
        protected override void OnPaint()
        {
            DrawScene(new DrawSceneParams() { Viewport = GetActiveViewport(), DrawScale = 1f, RenderContext = renderContext });
        }

        public override bool IsDesignMode()
        {
            return DesignMode;
        }

        public override bool IsErrorInPaint()
        {
            return ErrorInPaint;
        }

        public override void SetParentHandle(IntPtr hwnd)
        {
            controlData.controlHandle = hwnd;
        }

        /// <summary>
        /// Removes from the picked items the hidden-line segments of views that are not in scope:
        /// outside its scope a view is picked as a whole, not by its segments.
        /// </summary>
        internal void ProcessVisibleViews(Rectangle selectionBox, bool firstOnly, bool selectableOnly, bool temporarySelection, ref SelectedItem[] selectedItems)
        {
            var kept = new List<SelectedItem>(selectedItems.Length);
            foreach (SelectedItem item in selectedItems)
            {
                if (item.Parents != null && item.Parents.Count > 0 && item.Parents.Peek() is VectorView view && !view.inScope)
                {
                    Block block;
                    if (Blocks.TryGetValue(view.BlockName, out block))
                    {
                        int index = block.Entities.IndexOf(item.Item as Entity);
                        if (index >= 0 && index < view.hdlCount)
                            continue;
                    }
                }
                kept.Add(item);
            }
            selectedItems = kept.ToArray();
        }
    }
}
