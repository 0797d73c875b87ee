/*
 * Produces a PageLayout for one index from properties, paint, resolver and policy.
 */
using System.Windows.Forms;

internal interface IBuilder
{
	PageLayout Build(int index, PropertyMap properties, FallbackPaint fallbackPaint, ResourceResolver resolver, Policy policy);
}
