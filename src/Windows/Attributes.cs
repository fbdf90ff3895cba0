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
	/// Decorates all public/protected types/members in Autodesk.Windows that are meant to be used externally.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class PublicApiAttribute : Attribute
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
