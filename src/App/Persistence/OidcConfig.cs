/*
 * OidcConfig is a record-style holder for one identity provider's sign-in settings, compared by
 * value rather than by reference. Equality, hashing and printing all go through EqualityContract
 * and the same five string fields, so a subclass stays consistent by overriding EqualityContract,
 * AppendFields and Equals together. Clone and the protected copy constructor give an independent
 * copy, and the public constructor starts every field as an empty string.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using Localization;
using Newtonsoft.Json;
using Log = TELRAVIO.ScenarioCloud.Log;

namespace App.Persistence
{
	/// <summary>
	/// Provider configuration about an OpenID Connect identity provider
	/// </summary>
	[Serializable]
	internal class OidcConfig : IEquatable<OidcConfig>
	{
		/// <summary>
		/// Type used for equality comparison
		/// </summary>
		protected virtual Type EqualityContract
		{
			get
			{
				// Equals compares this value on both sides, so a subclass that overrides it never
				// equals a plain OidcConfig even when every field matches.
				return typeof(OidcConfig);
			}
		}

		/// <summary>
		/// Authority/issuer of the OIDC provider.
		/// </summary>
		public string Authority { get; set; }
		/// <summary>
		/// OIDC Discovery document address 
		/// </summary>
		public string DiscoveryDocumentAddress { get; set; }
		/// <summary>
		/// The client ID for the ScenarioCloud application
		/// </summary>
		public string ClientId { get; set; }
		/// <summary>
		/// Authorization scopes to request for user log-in
		/// </summary>
		public string Scopes { get; set; }
		/// <summary>
		/// URL of the sign-out endpoint of the OIDC provider
		/// </summary>
		public string LogoutUrl { get; set; }
										  /// <inheritdoc />
		public override string ToString()
		{
			// The result is two table strings, then the fields, a space only if AppendFields
			// reports it printed something, then a closing brace.
			var stringBuilder = new StringBuilder();
			stringBuilder.Append(StringTable.GetText167());
			stringBuilder.Append(StringTable.GetText168());
			if (AppendFields(stringBuilder))
			{
				stringBuilder.Append(' ');
			}
			stringBuilder.Append('}');
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Print members into String, return true if there are any printed members
		/// </summary>
		protected virtual bool AppendFields(StringBuilder builder)
		{
			// Throws InsufficientExecutionStackException instead of overflowing the stack if
			// printing recurses too deeply through overridden members.
			RuntimeHelpers.EnsureSufficientExecutionStack();
			builder.Append(StringTable.GetText169());
			builder.Append(Authority);
			builder.Append(StringTable.GetText170());
			builder.Append(DiscoveryDocumentAddress);
			builder.Append(StringTable.GetText171());
			builder.Append(ClientId);
			builder.Append(StringTable.GetText172());
			builder.Append(Scopes);
			builder.Append(StringTable.GetText173());
			builder.Append(LogoutUrl);
			return true;
		}

		/// <inheritdoc />
		public static bool operator !=(OidcConfig r1, OidcConfig r2)
		{
			return !(r1 == r2);
		}

		/// <inheritdoc />
		public static bool operator ==(OidcConfig r1, OidcConfig r2)
		{
			// The first test is a reference check, so two null references or the same instance
			// give true without calling Equals; a null on the left only gives false.
			if ((object)r1 != r2)
			{
				return (object)r1 != null && r1.Equals(r2);
			}
			return true;
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			// Mixes the contract type and the five fields with the same multiplier at each step,
			// so objects that Equals calls equal always get the same hash; a null field hashes as
			// 0.
			return (((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Authority)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(DiscoveryDocumentAddress)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ClientId)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Scopes)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(LogoutUrl));
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return Equals(obj as OidcConfig);
		}

		/// <inheritdoc />
		public virtual bool Equals(OidcConfig other)
		{
			if ((object)this != other)
			{
				// String comparison is ordinal and case-sensitive, and null equals only null, so
				// "a" and "A" differ.
				return ((object)other != null && EqualityContract == other.EqualityContract && EqualityComparer<string>.Default.Equals(Authority, other.Authority) && EqualityComparer<string>.Default.Equals(DiscoveryDocumentAddress, other.DiscoveryDocumentAddress) && EqualityComparer<string>.Default.Equals(ClientId, other.ClientId) && EqualityComparer<string>.Default.Equals(Scopes, other.Scopes) && EqualityComparer<string>.Default.Equals(LogoutUrl, other.LogoutUrl));
			}
			return true;
		}

		/// <inheritdoc />
		public virtual OidcConfig Clone()
		{
			// Strings are immutable, so this field-by-field copy is fully independent of the
			// source.
			return new OidcConfig(this);
		}

		/// <inheritdoc />
		protected OidcConfig(OidcConfig original)
		{
			// original must not be null; reading its first property would throw
			// NullReferenceException.
			Authority = original.Authority;
			DiscoveryDocumentAddress = original.DiscoveryDocumentAddress;
			ClientId = original.ClientId;
			Scopes = original.Scopes;
			LogoutUrl = original.LogoutUrl;
		}

		/// <summary>
		/// Parameterless constructor to create an OidcConfig
		/// </summary>
		public OidcConfig()
		{
			// Empty strings rather than nulls mean a freshly built instance, or a section missing
			// from the fetched JSON, prints and compares without null fields.
			Authority = string.Empty;
			DiscoveryDocumentAddress = string.Empty;
			ClientId = string.Empty;
			Scopes = string.Empty;
			LogoutUrl = string.Empty;
		}
	}
}
