using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;

/// <summary>
/// Builds outline nodes from nested begin/end scopes; a closed inner scope is attached as a child
/// of its parent, and only closing the outermost scope returns a node.
/// </summary>
internal sealed class NestedBuilderStack
{

	public bool HasScope()
	{
		return this.current != null;
	}


	public void BeginScope(InternedString name, PropertyMap properties)
	{
		// The index advances only when a new top-level scope opens, so all nested frames share
		// their root's index; the first root gets 0.
		if (this.frames.Count == 0)
		{
			this.frameIndex++;
		}
		this.current = new NestedBuilderStack.ScopeFrame(this.frameIndex, name, properties);
		this.frames.Push(this.current);
	}


	/// <summary>
	/// Returns null for inner scopes, since their node has already been added to the enclosing
	/// frame's children.
	/// </summary>
	public OutlineNode EndScope(IBlobCompiler compiler)
	{
		OutlineNode node = this.frames.Pop().Build(compiler);
		if (this.frames.Count > 0)
		{
			this.current = this.frames.Peek();
			this.current.GetChildren().Add(node);
			return null;
		}
		this.current = null;
		return node;
	}


	/// <summary>
	/// Builds a snapshot of the innermost open scope without closing it; throws if no scope is
	/// open.
	/// </summary>
	public OutlineNode PeekScope(IBlobCompiler compiler)
	{
		return this.frames.Peek().Build(compiler);
	}


	public void AddShape(LineAnnotation shape)
	{
		// Content arriving outside any scope is dropped silently.
		NestedBuilderStack.ScopeFrame frame = this.current;
		if (frame == null)
		{
			return;
		}
		frame.AddShape(shape);
	}


	public void AddAnnotation(StyleRunList annotation)
	{
		NestedBuilderStack.ScopeFrame frame = this.current;
		if (frame == null)
		{
			return;
		}
		frame.AddAnnotation(annotation);
	}


	public void AddModifier(IResourceSource modifier)
	{
		NestedBuilderStack.ScopeFrame frame = this.current;
		if (frame == null)
		{
			return;
		}
		frame.AddModifier(modifier);
	}


	public void AddComputedModifier(InputEvent inputEvent, IBlobCompiler compiler, IItemProvider provider, IModelRepository repository)
	{
		if (this.current != null)
		{
			// Events whose value is not the default are skipped before any modifier is built.
			if (inputEvent.xsn() != default)
			{
				return;
			}
			PackedData modifier = SequenceFactory.yqy(inputEvent, compiler, provider, repository);
			NestedBuilderStack.ScopeFrame frame = this.current;
			if (frame == null)
			{
				return;
			}
			frame.AddModifier(modifier);
		}
	}



	private readonly Stack<NestedBuilderStack.ScopeFrame> frames = new Stack<NestedBuilderStack.ScopeFrame>();


	private int frameIndex = -1;


	private NestedBuilderStack.ScopeFrame current;


	private sealed class ScopeFrame
	{

		public ScopeFrame(int frameIndex, InternedString name, PropertyMap properties)
		{
			this.frameIndex = frameIndex;
			this.name = name;
			// A null property map is replaced by an empty one so lookups never need a null check.
			this.properties = (properties ?? new PropertyMap(new Dictionary<InternedString, Expression2>()));
		}


		public List<OutlineNode> GetChildren()
		{
			return this.children;
		}


		public void AddShape(LineAnnotation shape)
		{
			this.shapes.Add(shape);
		}


		public void AddModifier(IResourceSource modifier)
		{
			this.modifiers.Add(modifier);
		}


		public void AddAnnotation(StyleRunList annotation)
		{
			this.annotations.Add(annotation);
		}


		public OutlineNode Build(IBlobCompiler compiler)
		{
			// An index of -1 means the properties held no numeric index.
			int index = -1;
			if (ByteSequenceMerger.irt<NumericObject>(this.properties, InternedString.Key314, compiler, out NumericObject indexValue))
			{
				index = indexValue.ToInt();
			}
			string firstText = this.GetText(InternedString.Key278, compiler);
			string secondText = this.GetText(InternedString.Key1, compiler);
			string thirdText = this.GetText(InternedString.Key12, compiler);
			string fourthText = this.GetText(InternedString.Key163, compiler);
			// Only scopes with this one name become page elements with kind, extra texts, bounds
			// and references; every other name becomes a plain outline node.
			if (this.name != InternedString.Key21)
			{
				return new OutlineNode(index, this.name, this.properties, firstText, secondText, thirdText, fourthText, false, this.GetChildren(), this.shapes, this.annotations, this.modifiers, this.frameIndex);
			}
			PageElement.ElementKind kind = PageElement.ElementKind.Unknown;
			if (ByteSequenceMerger.irt<IValueProvider<string>>(this.properties, InternedString.Key495, compiler, out IValueProvider<string> kindValue) && Enum.TryParse<PageElement.ElementKind>(kindValue.GetValue(), true, out PageElement.ElementKind parsedKind))
			{
				kind = parsedKind;
			}
			string fifthText = this.GetText(InternedString.Key463, compiler);
			string sixthText = this.GetText(InternedString.Key339, compiler);
			RotatedRectangle? bounds = null;
			if (ByteSequenceMerger.irt<ReadOnlyCommandList>(this.properties, InternedString.Key37, compiler, out ReadOnlyCommandList boundsArray))
			{
				NumericObject first = null;
				NumericObject second = null;
				NumericObject third = null;
				NumericObject fourth = null;
				// A four-number array is used as is; with six numbers the first two are skipped
				// and the last four used. Any other length, or a non-number entry, leaves the
				// bounds null.
				if (boundsArray.hbe() == 4)
				{
					first = (boundsArray[0] as NumericObject);
					second = (boundsArray[1] as NumericObject);
					third = (boundsArray[2] as NumericObject);
					fourth = (boundsArray[3] as NumericObject);
				}
				else if (boundsArray.hbe() == 6)
				{
					first = (boundsArray[2] as NumericObject);
					second = (boundsArray[3] as NumericObject);
					third = (boundsArray[4] as NumericObject);
					fourth = (boundsArray[5] as NumericObject);
				}
				if (first != null && second != null && third != null && fourth != null)
				{
					bounds = new RotatedRectangle?(new RotatedRectangle(first.ToDouble(), second.ToDouble(), third.ToDouble(), fourth.ToDouble()));
				}
			}
			List<InternedString> references = new List<InternedString>();
			if (this.properties.TryGetAs<ReadOnlyCommandList>(InternedString.Key28, out ReadOnlyCommandList referenceArray))
			{
				foreach (Expression2 item in referenceArray.GetValue())
				{
					// Non-name entries in the reference array are skipped.
					if (item is InternedString reference)
					{
						references.Add(reference);
					}
				}
			}
			return new PageElement(index, this.name, this.properties, firstText, secondText, thirdText, fourthText, kind, fifthText, sixthText, bounds, references, this.GetChildren(), this.shapes, this.annotations, this.modifiers, this.frameIndex);
		}


		private string GetText(InternedString key, IBlobCompiler compiler)
		{
			string result = null;
			// Returns null when the key is absent or not a string value.
			if (ByteSequenceMerger.irt<IValueProvider<string>>(this.properties, key, compiler, out IValueProvider<string> value))
			{
				result = value.GetValue();
			}
			return result;
		}


		private readonly int frameIndex;


		private readonly InternedString name;


		private readonly PropertyMap properties;


		private readonly List<LineAnnotation> shapes = new List<LineAnnotation>();


		private readonly List<StyleRunList> annotations = new List<StyleRunList>();


		private readonly List<IResourceSource> modifiers = new List<IResourceSource>();


		private readonly List<OutlineNode> children = new List<OutlineNode>();
	}
}
