using System;

namespace Autodesk.Windows
{
	/// <summary>
	/// Decorates all types/members in Autodesk.Windows that are not meant to be used externally.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	[AdanIgnoreSymbol]
	public class NotPublicApiAttribute : Attribute
	{
	}

	/// <summary>
	/// Decorates all types/members in Autodesk.Windows that are no longer supported.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	[AdanIgnoreSymbol][NotPublicApi] public class ObsoleteApiAttribute : Attribute
	{
	}
}
