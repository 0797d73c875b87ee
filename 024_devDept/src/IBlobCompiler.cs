using System;

internal interface IBlobCompiler : IBaseCommon, IItemSource, IDisposable
{
  ResourceHandle CreateResource(PageKey key);
  void Bind(PageKey key, Expression2 item);
}
