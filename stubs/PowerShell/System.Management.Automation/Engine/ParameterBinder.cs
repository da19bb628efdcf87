// Stand-in for Windows PowerShell's System.Management.Automation (not the real thing): binds named
// and positional arguments to a cmdlet's [Parameter] properties, for both PowerShell.Invoke and the
// pshost program. Simplified: parameter sets are chosen from the named parameters (else the
// cmdlet's DefaultParameterSetName, else the only set there is); no pipeline input, aliases,
// validation attributes or dynamic parameters.

using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace System.Management.Automation.StandIn
{
	/// <summary>A parameter binding failure (PowerShell's ParameterBindingException); never wrapped.</summary>
	internal sealed class ParameterBindingError : ArgumentException
	{
		/// <summary>
		/// Unlike PowerShell's ParameterBindingException, which derives from RuntimeException, this
		/// derives from ArgumentException, so a catch for RuntimeException or
		/// ParameterBindingException does not see it.
		/// </summary>
		internal ParameterBindingError(string message, Exception innerException = null)
			: base(message, innerException)
		{
		}
	}

	/// <summary>A value typed on the pshost command line: split at commas for an array parameter.</summary>
	internal sealed class CommandLineText
	{
		internal CommandLineText(string text)
		{
			Text = text;
		}

		internal string Text { get; }

		public override string ToString() => Text;
	}

	internal sealed class ParameterMeta
	{
		internal ParameterMeta(string name, Type type, PropertyInfo property, ParameterAttribute[] attributes)
		{
			Name = name;
			Type = type;
			Property = property;
			Attributes = attributes;
		}

		internal string Name { get; }

		internal Type Type { get; }

		/// <summary>Null for a common parameter (-Verbose, -Debug, -WhatIf, -Confirm): only recorded in BoundParameters.</summary>
		internal PropertyInfo Property { get; }

		internal ParameterAttribute[] Attributes { get; }

		internal bool IsSwitch => Type == typeof(SwitchParameter);

		/// <summary>The attributes that apply in a parameter set (null: any set).</summary>
		internal IEnumerable<ParameterAttribute> In(string set) =>
			Attributes.Where(a => set == null || a.ParameterSetName == ParameterAttribute.AllParameterSets || a.ParameterSetName == set);
	}

	internal static class ParameterBinder
	{
		internal static ParameterMeta[] Describe(Type cmdletType)
		{
			var own = cmdletType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Select(p => new { Property = p, Attributes = Attribute.GetCustomAttributes(p, typeof(ParameterAttribute), true).Cast<ParameterAttribute>().ToArray() })
				.Where(p => p.Attributes.Length > 0 && p.Property.CanWrite)
				.Select(p => new ParameterMeta(p.Property.Name, p.Property.PropertyType, p.Property, p.Attributes))
				.ToList();

			// Only Verbose and Debug (plus WhatIf and Confirm) are added here. PowerShell's other
			// common parameters, such as ErrorAction, WarningAction, ErrorVariable and
			// OutVariable, are not known to this stub, so naming one fails as an unknown
			// parameter.
			var common = new List<string> { "Verbose", "Debug" };
			if (cmdletType.GetCustomAttribute<CmdletAttribute>()?.SupportsShouldProcess == true)
			{
				common.Add("WhatIf");
				common.Add("Confirm");
			}
			own.AddRange(common
				.Where(name => !own.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
				.Select(name => new ParameterMeta(name, typeof(SwitchParameter), null, new[] { new ParameterAttribute() })));
			return own.ToArray();
		}

		/// <summary>By exact name, else by a unique prefix, as PowerShell does (case-insensitive).</summary>
		internal static ParameterMeta Match(ParameterMeta[] parameters, string name)
		{
			name = name.TrimStart('-');
			var exact = parameters.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
			if (exact != null)
			{
				return exact;
			}
			var byPrefix = parameters.Where(p => p.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase)).ToList();
			if (byPrefix.Count == 1 && name.Length > 0)
			{
				return byPrefix[0];
			}
			if (byPrefix.Count > 1)
			{
				throw new ParameterBindingError("Parameter cannot be processed because the parameter name '" + name + "' is ambiguous. Possible matches include: "
					+ string.Join(" ", byPrefix.Select(p => "-" + p.Name)) + ".");
			}
			throw new ParameterBindingError("A parameter cannot be found that matches parameter name '" + name + "'.");
		}

		/// <summary>
		/// Parses pshost's <c>[-Name value | -Name:value | -Switch | value]...</c>: a switch takes no
		/// value unless written -Switch:false.
		/// </summary>
		internal static List<CommandArgument> ParseCommandLine(Type cmdletType, IList<string> tokens)
		{
			var parameters = Describe(cmdletType);
			var arguments = new List<CommandArgument>();
			for (var i = 0; i < tokens.Count; i++)
			{
				var token = tokens[i];
				if (token.Length < 2 || token[0] != '-' || !char.IsLetter(token[1]))
				{
					arguments.Add(new CommandArgument(null, new CommandLineText(token)));
					continue;
				}

				var colon = token.IndexOf(':');
				var parameter = Match(parameters, colon < 0 ? token : token.Substring(0, colon));
				object value;
				if (colon >= 0)
				{
					value = new CommandLineText(token.Substring(colon + 1));
				}
				else if (parameter.IsSwitch)
				{
					value = CommandArgument.NoValue;
				}
				else if (i + 1 < tokens.Count)
				{
					value = new CommandLineText(tokens[++i]);
				}
				else
				{
					throw MissingArgument(parameter);
				}
				arguments.Add(new CommandArgument(parameter.Name, value));
			}
			return arguments;
		}

		/// <summary>Sets the cmdlet's properties and returns the bound values by parameter name.</summary>
		internal static Dictionary<string, object> Bind(Cmdlet cmdlet, IList<CommandArgument> arguments)
		{
			var cmdletType = cmdlet.GetType();
			var parameters = Describe(cmdletType);
			var bound = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			var byName = new Dictionary<string, ParameterMeta>(StringComparer.OrdinalIgnoreCase);
			var positional = new List<object>();

			foreach (var argument in arguments)
			{
				if (argument.Name == null)
				{
					positional.Add(argument.Value);
					continue;
				}
				var parameter = Match(parameters, argument.Name);
				if (bound.ContainsKey(parameter.Name))
				{
					throw new ParameterBindingError("Cannot bind parameter because parameter '" + parameter.Name + "' is specified more than once.");
				}
				bound[parameter.Name] = ConvertArgument(parameter, argument.Value);
				byName[parameter.Name] = parameter;
			}

			var set = ChooseParameterSet(parameters, byName.Values, cmdletType.GetCustomAttribute<CmdletAttribute>()?.DefaultParameterSetName);

			var byPosition = parameters
				.Where(p => p.Property != null && !bound.ContainsKey(p.Name))
				.Select(p => new { Parameter = p, Position = p.In(set).Select(a => a.Position).DefaultIfEmpty(int.MinValue).First() })
				.Where(p => p.Position != int.MinValue)
				.OrderBy(p => p.Position)
				.Select(p => p.Parameter)
				.ToList();
			for (var i = 0; i < positional.Count; i++)
			{
				if (i >= byPosition.Count)
				{
					throw new ParameterBindingError("A positional parameter cannot be found that accepts argument '" + positional[i] + "'.");
				}
				bound[byPosition[i].Name] = ConvertArgument(byPosition[i], positional[i]);
				byName[byPosition[i].Name] = byPosition[i];
			}

			var mandatory = parameters.Where(p => p.Property != null && p.In(set).Any(a => a.Mandatory)).ToList();
			var missing = mandatory.Where(p => !bound.ContainsKey(p.Name)).Select(p => p.Name).ToList();
			if (missing.Count > 0)
			{
				throw new ParameterBindingError("Cannot process command because of one or more missing mandatory parameters: " + string.Join(" ", missing) + ".");
			}
			// Any null, empty string or empty array given to a mandatory parameter is rejected.
			// AllowNull, AllowEmptyString and AllowEmptyCollection on the property are not looked
			// at, whereas PowerShell lets such a value through when the matching attribute is
			// present.
			foreach (var parameter in mandatory)
			{
				var value = bound[parameter.Name];
				var empty = value == null ? "null" : value is string text && text.Length == 0 ? "an empty string" : value is Array array && array.Length == 0 ? "an empty array" : null;
				if (empty != null)
				{
					throw new ParameterBindingError("Cannot bind argument to parameter '" + parameter.Name + "' because it is " + empty + ".");
				}
			}

			foreach (var parameter in byName.Values.Where(p => p.Property != null))
			{
				parameter.Property.SetValue(cmdlet, bound[parameter.Name], null);
			}
			return bound;
		}

		private static string ChooseParameterSet(ParameterMeta[] parameters, IEnumerable<ParameterMeta> named, string defaultSet)
		{
			IEnumerable<string> candidates = null;
			foreach (var parameter in named)
			{
				if (parameter.Attributes.Any(a => a.ParameterSetName == ParameterAttribute.AllParameterSets))
				{
					continue;
				}
				var sets = parameter.Attributes.Select(a => a.ParameterSetName);
				candidates = candidates == null ? sets.ToList() : candidates.Intersect(sets).ToList();
			}
			if (candidates != null)
			{
				var list = candidates.ToList();
				if (list.Count == 0)
				{
					throw new ParameterBindingError("Parameter set cannot be resolved using the specified named parameters.");
				}
				// When several sets remain and the default is not among them, the first is taken.
				// PowerShell weighs positional and mandatory parameters as well, and fails when
				// the set stays ambiguous.
				return list.Contains(defaultSet) ? defaultSet : list[0];
			}
			if (defaultSet != null)
			{
				return defaultSet;
			}
			var all = parameters.SelectMany(p => p.Attributes).Select(a => a.ParameterSetName)
				.Where(s => s != ParameterAttribute.AllParameterSets).Distinct().ToList();
			return all.Count == 1 ? all[0] : null;
		}

		private static object ConvertArgument(ParameterMeta parameter, object value)
		{
			if (value == CommandArgument.NoValue)
			{
				if (parameter.IsSwitch)
				{
					return SwitchParameter.Present;
				}
				throw MissingArgument(parameter);
			}
			try
			{
				return Convert(value, parameter.Type);
			}
			catch (Exception ex)
			{
				throw new ParameterBindingError("Cannot bind parameter '" + parameter.Name + "'. Cannot convert value \"" + value + "\" to type \"" + parameter.Type + "\".", ex);
			}
		}

		private static Exception MissingArgument(ParameterMeta parameter) =>
			new ParameterBindingError("Missing an argument for parameter '" + parameter.Name + "'. Specify a parameter of type '" + parameter.Type + "' and try again.");

		internal static object Convert(object value, Type type)
		{
			if (value is PSObject psObject)
			{
				value = psObject.BaseObject;
			}
			if (value is CommandLineText text)
			{
				value = type.IsArray ? (object)text.Text.Split(',').Select(s => s.Trim()).ToArray() : text.Text;
			}
			if (value == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			if (type.IsInstanceOfType(value))
			{
				return value;
			}

			var underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
			{
				return Convert(value, underlying);
			}
			if (type == typeof(SwitchParameter))
			{
				return new SwitchParameter(ToBool(value));
			}
			if (type == typeof(bool))
			{
				return ToBool(value);
			}
			if (type.IsArray)
			{
				var elementType = type.GetElementType();
				var items = value is IEnumerable enumerable && !(value is string) ? enumerable.Cast<object>().ToList() : new List<object> { value };
				var array = Array.CreateInstance(elementType, items.Count);
				for (var i = 0; i < items.Count; i++)
				{
					array.SetValue(Convert(items[i], elementType), i);
				}
				return array;
			}
			if (type == typeof(string))
			{
				return value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
			}
			if (type.IsEnum)
			{
				return value is string name ? Enum.Parse(type, name.Trim(), true) : Enum.ToObject(type, value);
			}
			if (value is string s)
			{
				var converter = TypeDescriptor.GetConverter(type);
				if (converter.CanConvertFrom(typeof(string)))
				{
					return converter.ConvertFromInvariantString(s.Trim());
				}
			}
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		/// <summary>true/false, $true/$false, 1/0, or a number (non-zero is true).</summary>
		private static bool ToBool(object value)
		{
			switch (value)
			{
				case bool b:
					return b;
				case SwitchParameter sw:
					return sw.IsPresent;
				case string s:
					s = s.Trim().TrimStart('$');
					if (s == "1")
					{
						return true;
					}
					if (s == "0")
					{
						return false;
					}
					return bool.Parse(s);
				default:
					return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
			}
		}
	}
}
