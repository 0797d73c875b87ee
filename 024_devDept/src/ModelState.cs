/// <summary>
/// Mutable settings holder with one getter and one setter per field. The initializers set scale,
/// offset, gain and weight to 1, limit to 10, palette to empty, mode to Linear and quality to
/// Identity, while width and height start at 0. Current, the IProducer method, returns a new
/// instance that copies all 21 fields. options and layer are replaced by the result of their own
/// Current(), staying null when null, and every other field is assigned as it is. The setters do no
/// validation, so any value, null included, is stored unchanged.
/// </summary>
internal sealed class ModelState: IProducer<ModelState> {
  private StyleRunList source;

  private hs options = new hs();

  private decimal scale = 1m;

  private LineCap profile;

  private LineJoin transform;

  private decimal limit = 10m;

  private WeightedSeries palette = WeightedSeries.GetEmpty();

  private SamplerState mode = SamplerState.Linear;

  private bool isEnabled;

  private decimal offset = 1m;

  private decimal gain = 1m;

  private bool isLocked;

  private TransformMatrix quality = TransformMatrix.Identity;

  private ciw layer;

  private IPointSource primary;

  private IPointSource secondary;

  private bool isVisible;

  private bool isInverted;

  private decimal width;

  private decimal weight = 1m;

  private decimal height;

  public StyleRunList GetSource() {
    return this.source;
  }

  public void SetSource( StyleRunList value ) {
    this.source = value;
  }

  public hs GetOptions() {
    return this.options;
  }

  public void SetOptions( hs value ) {
    this.options = value;
  }

  public decimal GetScale() {
    return this.scale;
  }

  public void SetScale( decimal value ) {
    this.scale = value;
  }

  public LineCap GetProfile() {
    return this.profile;
  }

  public void SetProfile( LineCap value ) {
    this.profile = value;
  }

  public LineJoin GetTransform() {
    return this.transform;
  }

  public void SetTransform( LineJoin value ) {
    this.transform = value;
  }

  public decimal GetLimit() {
    return this.limit;
  }

  public void SetLimit( decimal value ) {
    this.limit = value;
  }

  public WeightedSeries GetPalette() {
    return this.palette;
  }

  public void SetPalette( WeightedSeries value ) {
    this.palette = value;
  }

  public SamplerState GetMode() {
    return this.mode;
  }

  public void SetMode( SamplerState value ) {
    this.mode = value;
  }

  public bool GetIsEnabled() {
    return this.isEnabled;
  }

  public void SetIsEnabled( bool value ) {
    this.isEnabled = value;
  }

  public decimal GetOffset() {
    return this.offset;
  }

  public void SetOffset( decimal value ) {
    this.offset = value;
  }

  public decimal GetGain() {
    return this.gain;
  }

  public void SetGain( decimal value ) {
    this.gain = value;
  }

  public bool GetIsLocked() {
    return this.isLocked;
  }

  public void SetIsLocked( bool value ) {
    this.isLocked = value;
  }

  public TransformMatrix GetQuality() {
    return this.quality;
  }

  public void SetQuality( TransformMatrix value ) {
    this.quality = value;
  }

  public ciw GetLayer() {
    return this.layer;
  }

  public void SetLayer( ciw value ) {
    this.layer = value;
  }

  public IPointSource GetPrimary() {
    return this.primary;
  }

  public void SetPrimary( IPointSource value ) {
    this.primary = value;
  }

  public IPointSource GetSecondary() {
    return this.secondary;
  }

  public void SetSecondary( IPointSource value ) {
    this.secondary = value;
  }

  public bool GetIsVisible() {
    return this.isVisible;
  }

  public void SetIsVisible( bool value ) {
    this.isVisible = value;
  }

  public bool GetIsInverted() {
    return this.isInverted;
  }

  public void SetIsInverted( bool value ) {
    this.isInverted = value;
  }

  public decimal GetWidth() {
    return this.width;
  }

  public void SetWidth( decimal value ) {
    this.width = value;
  }

  public decimal GetWeight() {
    return this.weight;
  }

  public void SetWeight( decimal value ) {
    this.weight = value;
  }

  public decimal GetHeight() {
    return this.height;
  }

  public void SetHeight( decimal value ) {
    this.height = value;
  }

  public ModelState Current() {
    ModelState target = new();
    target.SetOptions( value: this.GetOptions()?.Current() );
    target.SetMode( value: this.GetMode() );
    target.SetPalette( value: this.GetPalette() );
    target.SetQuality( value: this.GetQuality() );
    target.SetScale( value: this.GetScale() );
    target.SetTransform( value: this.GetTransform() );
    target.SetIsVisible( value: this.GetIsVisible() );
    target.SetProfile( value: this.GetProfile() );
    target.SetLimit( value: this.GetLimit() );
    target.SetWeight( value: this.GetWeight() );
    target.SetOffset( value: this.GetOffset() );
    target.SetGain( value: this.GetGain() );
    target.SetIsLocked( value: this.GetIsLocked() );
    target.SetIsInverted( value: this.GetIsInverted() );
    target.SetWidth( value: this.GetWidth() );
    target.SetHeight( value: this.GetHeight() );
    target.SetIsEnabled( value: this.GetIsEnabled() );
    target.SetPrimary( value: this.GetPrimary() );
    target.SetSecondary( value: this.GetSecondary() );
    target.SetSource( value: this.GetSource() );
    target.SetLayer( value: this.GetLayer()?.Current() );
    return target;
  }
}
