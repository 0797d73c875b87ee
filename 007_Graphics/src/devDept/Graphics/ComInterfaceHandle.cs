/*
 * Wraps a raw native pointer in a handle typed to IComInterface; casting a pointer gives null for
 * a zero pointer instead of a handle.
 */
namespace devDept.Graphics {
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Windows;
    using devDept;
    using devDept.Geometry;
    
    
    [System.Runtime.InteropServices.GuidAttribute("c0bfa96c-e089-44fb-8eaf-26f8796190da")]
    public sealed class ComInterfaceHandle : HandleBase<IComInterface> {
        /// <summary>
        /// Unlike the explicit cast, this constructor does not check for zero, so it will wrap a
        /// zero pointer as a handle.
        /// </summary>
        public ComInterfaceHandle(System.IntPtr handle) : 
                base(handle) {
        }
        
        public static explicit operator ComInterfaceHandle(System.IntPtr handle) {
            // A zero pointer maps to null, so callers using the cast must null-check the result.
            if ((handle != System.IntPtr.Zero)) {
                return new ComInterfaceHandle(handle);
            }
            else {
                return null;
            }
        }
    }
}
