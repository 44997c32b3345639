/*
 * Declares a one-method contract that maps a text value to a LicenseResult.
 */
namespace Licensing
{
    internal interface IFinder
	{
		LicenseResult Find(string text);
	}
}
