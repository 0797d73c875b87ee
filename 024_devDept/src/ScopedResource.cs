/*
 * Base class that owns one disposable resource alongside a context and an optional name, all fixed
 * at construction because the setters are private. IsReady reports the context's aito() result.
 * Dispose3 disposes the resource only when disposing is true and then clears it, so a second call
 * finds null and does nothing.
 */
using System;
using System.Diagnostics;

internal abstract class ScopedResource<T>: ComBase where T: class, IDisposable {
  [DebuggerBrowsable( DebuggerBrowsableState.Never )]
  private T resource;

  [DebuggerBrowsable( DebuggerBrowsableState.Never )]
  private ComInterface2 context;

  [DebuggerBrowsable( DebuggerBrowsableState.Never )]
  private string name;

  protected ScopedResource( T resource, ComInterface2 context, string name = default ) {
    this.SetResource(value: resource);
    this.SetContext(value: context);
    this.SetName(value: name);
  }

  public T GetResource() {
    return this.resource;
  }

  private void SetResource( T value ) {
    this.resource = value;
  }

  public ComInterface2 GetContext() {
    return this.context;
  }

  private void SetContext( ComInterface2 value ) {
    this.context = value;
  }

  public bool IsReady() {
    return this.GetContext().aito();
  }

  public string GetName() {
    return this.name;
  }

  private void SetName( string value ) {
    this.name = value;
  }

  protected override void Dispose3( bool disposing ) {
    if ( disposing && this.GetResource() != null ) {
      this.GetResource().Dispose();
      this.SetResource(value: default);
    }
  }
}
