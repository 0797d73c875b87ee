/// <summary>
/// Holds a template ByteReader, threshold, filter, limit, label and byte-order policy, each behind
/// a plain getter and setter with no checks. Clone carries over only the template, threshold and
/// filter. A clone therefore starts with the default limit, a null label and the zero value of the
/// byte-order policy.
/// </summary>
internal sealed class Reader
{
  private ByteReader template;
  private float threshold;
  private Filter filter;
  private int limit;
  private string label;
  private ByteReader.ByteOrder policy;
  
  public Reader()
  {
  }
  
  public Reader Clone()
  {
    Reader p = new Reader();
    p.SetTemplate(template);
    p.SetThreshold(threshold);
    p.SetFilter(filter);
    return p;
  }

  public void SetTemplate(ByteReader q)
  {
    template = q;
  }
  
  public ByteReader GetTemplate()
  {
    return template;
  }
  
  public void SetThreshold(float q)
  {
    threshold = q;
  }
  
  public float GetThreshold()
  {
    return threshold;
  }
  
  public void SetFilter(Filter q)
  {
    filter = q;
  }
  
  public Filter GetFilter()
  {
    return filter;
  }
  
  public void SetLimit(int q)
  {
    limit = q;
  }
  
  public int GetLimit()
  {
    return limit;
  }
  
  public void SetLabel(string q)
  {
    label = q;
  }
  
  public string GetLabel()
  {
    return label;
  }
  
  public void SetPolicy(ByteReader.ByteOrder q)
  {
    policy = q;
  }
  
  public ByteReader.ByteOrder GetPolicy()
  {
    return policy;
  }
}
