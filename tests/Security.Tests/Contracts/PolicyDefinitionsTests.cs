using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Elderen.Data.Contracts.GroupPolicy;
using Elderen.Data.Contracts.GroupPolicy.Elements;
using Xunit;

namespace Security.Tests.Contracts
{
	/// <summary>The ADMX group-policy model read from its XML form.</summary>
	public class PolicyDefinitionsTests
	{
		/// <summary>
		/// Single-quoted attributes are valid XML, and the verbatim string keeps the registry
		/// backslashes literal.
		/// </summary>
		private const string Admx = @"<policyDefinitions xmlns='http://schemas.microsoft.com/GroupPolicy/2006/07/PolicyDefinitions'>
  <policies>
    <policy name='P' class='Machine' key='SOFTWARE\Policies\Test' valueName='On'>
      <enabledValue><decimal value='1' /></enabledValue>
      <disabledValue><delete /></disabledValue>
      <elements>
        <decimal id='Timeout' valueName='Timeout' />
        <longDecimal id='Quota' valueName='Quota' maxValue='18446744073709551615' />
        <enum id='Mode' valueName='Mode'>
          <item displayName='Fast'><value><string>fast</string></value></item>
          <item displayName='Wide'><valueList defaultKey='SOFTWARE\Policies\Test'><item key='SOFTWARE\Policies\Test' valueName='Width'><value><longDecimal value='42' /></value></item></valueList></item>
        </enum>
      </elements>
    </policy>
  </policies>
</policyDefinitions>";

		[Fact]
		public void AdmxValuesAndElementsConvertToTheirContracts()
		{
			var definitions = (PolicyDefinitions)new XmlSerializer(typeof(PolicyDefinitions)).Deserialize(new StringReader(Admx));

			var policy = Assert.Single(definitions.Policies);
			Assert.Equal(PolicyClass.Machine, policy.Class);
			Assert.Equal(1u, Assert.IsType<ValueDecimal>(policy.EnabledValue.Value).Value);
			Assert.IsType<ValueDelete>(policy.DisabledValue.Value);

			var timeout = Assert.IsType<DecimalElement>(policy.Elements[0]);
			// The Timeout element has no maxValue attribute, so it gets 9999.
			Assert.Equal(9999u, timeout.MaxValue);
			// 18446744073709551615 is ulong.MaxValue and fits only an unsigned 64-bit value.
			Assert.Equal(ulong.MaxValue, Assert.IsType<LongDecimalElement>(policy.Elements[1]).MaxValue);

			var items = Assert.IsType<EnumerationElement>(policy.Elements[2]).Item;
			Assert.Equal("fast", items[0].Value.Value);
			var width = items[1].ValueList.Item.Single();
			Assert.Equal("Width", width.ValueName);
			// This assertion depends on ValueLongDecimal comparing by value, since a new instance
			// is compared.
			Assert.Equal(new ValueLongDecimal { Value = 42 }, width.Value.Value);
		}
	}
}
