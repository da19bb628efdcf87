/*
 * Exports the library PasswordGeneratorFactory unchanged as this assembly's
 * IPasswordGeneratorFactory.
 */
using System.ComponentModel.Composition;
using Zendedex.Utils;

namespace Elderen.Agent.Util
{
    [Export(typeof (IPasswordGeneratorFactory))]
    public sealed class PasswordGeneratorFactory : Zendedex.Utils.PasswordGeneratorFactory
    {
    }
}
