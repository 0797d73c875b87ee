/*
 * Holds exactly six decimal coefficients and outputs them in three ways: ToString joins them with
 * commas and ends with the cm symbol, Render passes them to a drawing context as a matrix of
 * doubles, and WriteTo writes them to a stream in the same order.
 */
using System;
using System.IO;

internal sealed class DecimalSix : IReportExporter
{
    /// <summary>
    /// Symbol of the entity used in serialization.
    /// </summary>
    public const string Symbol = "cm";

    #region Fields

    private readonly Decimal[] coefficients;

	#endregion
	
	#region Properties

	#endregion

	#region Methods

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the DecimalSix class.
	/// </summary>
	public DecimalSix(Decimal[] coefficients)
	{
		if (coefficients == null)
		{
			throw new ArgumentNullException(nameof(coefficients));
		}

		// Every other member reads indexes 0 through 5, so any other length is rejected here.
		if (coefficients.Length != 6)
		{
			throw new ArgumentException("coefficients size is not correct: " + coefficients);
		}

		// The caller's array is stored as is, not copied, so later changes to it show up in every
		// output.
		this.coefficients = coefficients;
	}

	#endregion Constructors

	public string GetName()
	{
		return Symbol;
	}

	/// <summary>
	/// String representation of the Entity.
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		return string.Format( "{0},{1},{2},{3},{4},{5},{6}",
			GetValues()[0],
			GetValues()[1],
			GetValues()[2],
			GetValues()[3],
			GetValues()[4],
			GetValues()[5],
		    Symbol);
	}

	public Decimal[] GetValues()
	{
		return coefficients;
	}

	public void Render(IPdfDrawingContext context)
	{
		// Each decimal is cast to double, so values finer than double precision are rounded.
		context.SetMatrix(Array.ConvertAll(GetValues(), x => (double)x));
	}

    public void WriteTo(Stream stream) 
    {
		// A separator follows every coefficient, the sixth included, so the symbol comes after a
		// separator and the terminator closes the record.
		StreamWriterExtensions.WriteDecimal(stream, GetValues()[0]);
		StreamWriterExtensions.WriteSeparator(stream);

        StreamWriterExtensions.WriteDecimal(stream, GetValues()[1]);
		StreamWriterExtensions.WriteSeparator(stream);

        StreamWriterExtensions.WriteDecimal(stream, GetValues()[2]);
		StreamWriterExtensions.WriteSeparator(stream);

        StreamWriterExtensions.WriteDecimal(stream, GetValues()[3]);
		StreamWriterExtensions.WriteSeparator(stream);

        StreamWriterExtensions.WriteDecimal(stream, GetValues()[4]);
		StreamWriterExtensions.WriteSeparator(stream);

        StreamWriterExtensions.WriteDecimal(stream, GetValues()[5]);
		StreamWriterExtensions.WriteSeparator(stream);

		StreamWriterExtensions.WriteText(stream, Symbol, false);
		StreamWriterExtensions.WriteTerminator(stream);
    }

	#endregion
}
