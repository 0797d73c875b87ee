using System.Windows.Forms;

/// <summary> 
/// Derived from the PictureBox control in order to process the WM_SETCURSOR message.
/// </summary>
internal sealed class CursorAwarePictureBox : PictureBox {
 public CursorAwarePictureBox() {}

 protected override void WndProc(ref Message message) {
  // Only when the cursor is the hand does the native helper get a chance to handle the message and
  // stop default processing.
  if(Cursor == Cursors.Hand && NativeMethods.HandleSetCursor(ref message)) {
   return;
  }
  base.WndProc(ref message);
 }
}
