/*
 * Defines a viewport drawing callback type, small selectors that return one side of a dictionary
 * entry, a lazy iterator that yields the text captured between two delimiters, and an image
 * comparison entry point. A caller sets the iterator's public fields. `GetEnumerator` copies them
 * into private working fields, and `MoveNext` builds the regex from those fields on its first call
 * and steps through the matches one at a time. The `CompareImages` overloads fill in defaults and
 * pass everything to one `ImageDiffer`, which compares the two bitmaps, then supplies the diff
 * bitmap and the percentage of differing pixels.
 */
using System;
using System.Linq;
using System.Web;
using System.Drawing;
using System.Collections;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Reflection.Emit;
using devDept.Serialization;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Eyeshot;
using devDept.Geometry;

namespace devDept.Geometry
{
	public partial class UtilityEx : Utility
	{
		internal delegate void ViewportDrawCallback(RenderContextBase renderContext, Viewport viewport);

		private sealed partial class DelegateCache
		{
			/// <summary>
			/// Each accessor returns one part of the pair it receives, so it can serve as a
			/// selector over dictionary entries. The name accessors use `Type.ToString()`, which
			/// gives the full name, for example "System.Int32".
			/// </summary>
			internal Dictionary<object, HashSet<string>> GetNestedDictionary(KeyValuePair<string, Dictionary<object, HashSet<string>>> pair)
			{
				return pair.Value;
			}
			internal string GetTypeName(KeyValuePair<Type, int> pair)
			{
				return pair.Key.ToString();
			}
			internal Type GetKeyType(KeyValuePair<Type, int> pair)
			{
				return pair.Key;
			}
			internal int GetTypeId(KeyValuePair<Type, int> pair)
			{
				return pair.Value;
			}
			internal string GetTypeDisplayName(KeyValuePair<Type, int> pair)
			{
				return pair.Key.ToString();
			}
			internal Type GetRegisteredKeyType(KeyValuePair<Type, int> pair)
			{
				return pair.Key;
			}
			internal int GetRegisteredTypeId(KeyValuePair<Type, int> pair)
			{
				return pair.Value;
			}
		}

		/// <summary>
		/// The state field drives enumeration: 0 means not started, -3 means a match enumerator is
		/// open, 1 means a value was yielded and is waiting, and -1 means finished or disposed.
		/// </summary>
		private sealed class RegexMatchIterator : IEnumerable, IEnumerator, IEnumerable<string>, IEnumerator<string>, IDisposable
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private int state;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private string current;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private int initialThreadId;

			/// <summary>
			/// The private fields are the working copies read during enumeration. The public fields
			/// are the configuration the caller sets.
			/// </summary>
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private string openDelimiter;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string OpenDelimiter;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private string closeDelimiter;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string CloseDelimiter;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private RegexOptions regexOptions;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public RegexOptions Options;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private string input;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			public string Input;

			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private IEnumerator matches;

			[DebuggerHidden]
			public RegexMatchIterator(int initialState)
			{
				state = initialState;
				// Records the creating thread so that `GetEnumerator` reuses this instance only on
				// that same thread.
				initialThreadId = System.Environment.CurrentManagedThreadId;
			}

			[DebuggerHidden]
			void IDisposable.Dispose()
			{
				// Only states -3 and 1 hold an open match enumerator, so only they have anything
				// to release.
				switch (state)
				{
				case -3:
				case 1:
					try
					{
					}
					finally
					{
						DisposeEnumerator();
					}
					break;
				}
			}

			bool IEnumerator.MoveNext()
			{
				bool completed = false;
				try
				{
					switch (state)
					{
						case 0:
						{
							state = -1;
							// Both delimiters are escaped, so characters such as "(" or "[" match
							// literally. The regex is built only when enumeration begins, not when
							// the iterator is set up.
							var matchCollection = new Regex(Regex.Escape(openDelimiter) + global::StringResolver.Lookup(965899286) + Regex.Escape(closeDelimiter), regexOptions).Matches(input);
							matches = matchCollection.GetEnumerator();
							// State -3 marks the enumerator as open, so an exception or a
							// `Dispose` call releases it.
							state = -3;
							break;
						}
						// Resuming after a yield: mark the enumerator open again and fetch the
						// next match.
						case 1:
							state = -3;
							break;
						// Any other state, such as -1 after completion or -2 before
						// `GetEnumerator`, ends enumeration at once.
						default:
							completed = true;
							return false;
					}
					if (matches.MoveNext())
					{
						Match match = (Match)matches.Current;
						// Capture group 1 of each match is the value yielded, not the whole match
						// with its delimiters.
						current = match.Groups[1].Value;
						state = 1;
						completed = true;
						return true;
					}
					DisposeEnumerator();
					matches = null;
					completed = true;
					return false;
				}
				finally
				{
					// If an exception escaped before a return, `completed` is still false, so the
					// open match enumerator is disposed.
					if (!completed)
					{
						((IDisposable)this).Dispose();
					}
				}
			}

			private void DisposeEnumerator()
			{
				// Setting the state to -1 before disposing makes every later `MoveNext` return
				// false.
				state = -1;
				if (matches is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}

			string IEnumerator<string>.Current
			{
				[DebuggerHidden]
				get
				{
					return current;
				}
			}

			[DebuggerHidden]
			void IEnumerator.Reset()
			{
				// A pass cannot restart; call `GetEnumerator` again to get a fresh pass.
				throw new NotSupportedException();
			}

			object IEnumerator.Current
			{
				[DebuggerHidden]
				get
				{
					return current;
				}
			}

			[DebuggerHidden]
			IEnumerator<string> IEnumerable<string>.GetEnumerator()
			{
				RegexMatchIterator iterator;
				// The first enumeration on the creating thread reuses this object. Any other call
				// gets a new instance, so separate passes never share a position.
				if (state == -2 && initialThreadId == System.Environment.CurrentManagedThreadId)
				{
					state = 0;
					iterator = this;
				}
				else
				{
					iterator = new RegexMatchIterator(0);
				}
				// Configuration is copied at this moment, so changing the public fields later does
				// not affect a pass already started.
				iterator.input = Input;
				iterator.openDelimiter = OpenDelimiter;
				iterator.closeDelimiter = CloseDelimiter;
				iterator.regexOptions = Options;
				return iterator;
			}

			[DebuggerHidden]
			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<string>)this).GetEnumerator();
			}
		}
	}
}

namespace devDept
{

	public static class ImageComparison
	{
		/// <summary>
		/// Defaults: 0.3 transparency, fuchsia for differing pixels, DitherMode.Normal.
		/// </summary>
		public static double CompareImages(Bitmap expectedImage, Bitmap actualImage, out Bitmap diffImage, double pixelTransparency = 0.3)
		{
			return CompareImages(expectedImage, actualImage, out diffImage, pixelTransparency, Color.Fuchsia, DitherMode.Normal);
		}
		public static double CompareImages(Bitmap expectedImage, Bitmap actualImage, out Bitmap diffImage, double pixelTransparency, Color errorPixelColor)
		{
			return CompareImages(expectedImage, actualImage, out diffImage, pixelTransparency, errorPixelColor, DitherMode.Normal);
		}
		/// <summary>
		/// `Compare` runs first, then the diff bitmap and the difference percentage are both read
		/// from the same differ. By default transparent pixels are ignored and the blend kind is
		/// its default value.
		/// </summary>
		internal static double CompareImages(Bitmap expectedImage, Bitmap actualImage, out Bitmap diffImage, double pixelTransparency, Color errorPixelColor, DitherMode ignoreType, BlendKind transformerType = default(BlendKind), bool ignoreTransparentPixels = true)
		{
			ImageDiffer differ = new ImageDiffer(expectedImage, actualImage, pixelTransparency, ignoreType, errorPixelColor, transformerType, ignoreTransparentPixels);
			differ.Compare();
			diffImage = differ.GetResultImage();
			return differ.GetDifferencePercent();
		}
	}
}
