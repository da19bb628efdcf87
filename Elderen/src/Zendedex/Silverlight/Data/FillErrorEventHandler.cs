/*
 * Declares the handler signature that receives FillErrorEventArgs.
 */
namespace Zendedex.Silverlight.Data
{
    public delegate void FillErrorEventHandler(object sender, FillErrorEventArgs e);
}
