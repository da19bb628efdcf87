/*
 * Tunes the transport security element of a binding, if one is present. It turns key derivation
 * off, turns timestamps on, turns client replay detection off, and sets the same maximum clock
 * skew on the local client and service settings. Collections without a
 * TransportSecurityBindingElement are left unchanged.
 */
using System;
using System.ServiceModel.Channels;

namespace Elderen.ServiceModel.Extensions
{
    public static class BindingExtensions
    {
        public static void SetBindingClockSkew(this BindingElementCollection _this, TimeSpan? clockSkew = null)
        {
            var transportSecurityBinding = _this.Find<TransportSecurityBindingElement>();
            if (transportSecurityBinding != null)
            {
                transportSecurityBinding.SetKeyDerivation(false);

                transportSecurityBinding.IncludeTimestamp = true;

                if (transportSecurityBinding.EndpointSupportingTokenParameters.Endorsing.Count > 0)
                {
                    var clientTokenParams = transportSecurityBinding.EndpointSupportingTokenParameters.Endorsing[0] as System.ServiceModel.Security.Tokens.X509SecurityTokenParameters;
                }

                if (!clockSkew.HasValue)
                {
                    // A null argument means ten minutes; for example, passing nothing sets both
                    // MaxClockSkew values to 00:10:00.
                    clockSkew = new TimeSpan(0, 10, 0);
                }
                transportSecurityBinding.LocalClientSettings.DetectReplays = false;
                transportSecurityBinding.LocalClientSettings.MaxClockSkew = clockSkew.Value;
                transportSecurityBinding.LocalServiceSettings.MaxClockSkew = clockSkew.Value;
            }
        }
    }
}
