/*
 * Event data that carries a document and, when built with the three-argument constructor, also a
 * page context and a renderer. Handlers can mark the event handled through SetIsHandled.
 */
using System;

internal sealed class ProgressEventArgs : EventArgs
{
	private IPageContext firstPart;

	private Document secondPart;

	private IPageRenderer thirdPart;

	private bool isHandled;

	public ProgressEventArgs(IPageContext context, Document document, IPageRenderer renderer)
	{
		secondPart = document;
		firstPart = context;
		thirdPart = renderer;
	}

	/// <summary>
	/// The context and renderer stay null here.
	/// </summary>
	public ProgressEventArgs(Document document)
	{
		secondPart = document;
	}

	public IPageContext GetFirstPart()
	{
		return firstPart;
	}

	public Document GetSecondPart()
	{
		return secondPart;
	}

	public IPageRenderer GetThirdPart()
	{
		return thirdPart;
	}

	public bool GetIsHandled()
	{
		return isHandled;
	}

	public void SetIsHandled(bool value)
	{
		isHandled = value;
	}
}
