using System;
using System.Collections.Generic;

/// <summary>
/// Derived types must meet the same minimal ASP.NET hosting permission demand, both at link time
/// and on inheritance.
/// </summary>
[System.Web.AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = System.Web.AspNetHostingPermissionLevel.Minimal)]
[System.Web.AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand, Level = System.Web.AspNetHostingPermissionLevel.Minimal)]
public abstract class DictionaryConverter {
	public abstract IEnumerable<Type> SupportedTypes();

	public abstract object Deserialize(IDictionary<string, object> dictionary, Type type, JsonHelper serializer);

	public abstract IDictionary<string, object> Serialize(object obj, JsonHelper serializer);

	protected DictionaryConverter() {
	}
}
