/// <summary>
/// Stores one double energy value, zero until set, behind a getter and setter.
/// </summary>
internal sealed class EnergyMeter
{
    private double energy;

    public EnergyMeter()
    {
    }

    public double GetEnergy()
    {
        return energy;
    }

    public void SetEnergy(double energy)
    {
        this.energy = energy;
    }
}
