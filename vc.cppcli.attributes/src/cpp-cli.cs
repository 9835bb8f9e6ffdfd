/*
 * Declares seven identical assembly-level attribute classes, all named
 * CppInlineNamespaceAttribute, that differ only by namespace. None stores state, so each use is
 * recorded only as the attribute type and its string argument. A file that imports two of these
 * namespaces must qualify the name, or the reference is ambiguous.
 */
using System;


namespace vc.cppcli.attributes.f
{
	/// <summary>
	/// AllowMultiple lets one assembly carry several instances, and applying the attribute to any
	/// other target fails to compile.
	/// </summary>
	[System.AttributeUsage(
		AttributeTargets.Assembly,
		AllowMultiple=true
		)]
	class CppInlineNamespaceAttribute : Attribute {
		/// <summary>
		/// The argument is discarded, but reflection can still read it from the constructor
		/// arguments in the attribute data.
		/// </summary>
		public CppInlineNamespaceAttribute(string _) {}
	}
	
} // namespace vc.cppcli.attributes.f

namespace vc.cppcli.attributes.q
{
	[System.AttributeUsage(
		AttributeTargets.Assembly,
		AllowMultiple=true
		)]
	class CppInlineNamespaceAttribute : Attribute {
		public CppInlineNamespaceAttribute(string _) {}
	}
	
} // namespace vc.cppcli.attributes.q

namespace vc.cppcli.attributes.g
{
	[System.AttributeUsage(
		AttributeTargets.Assembly,
		AllowMultiple=true
		)]
	class CppInlineNamespaceAttribute : Attribute {
		public CppInlineNamespaceAttribute(string _) {}
	}
	
} // namespace vc.cppcli.attributes.g

namespace vc.cppcli.attributes.l
{
	[System.AttributeUsage(
		AttributeTargets.Assembly,
		AllowMultiple=true
		)]
	class CppInlineNamespaceAttribute : Attribute {
		public CppInlineNamespaceAttribute(string _) {}
	}
	
} // namespace vc.cppcli.attributes.l

namespace vc.cppcli.attributes.n
{
	[System.AttributeUsage(
		AttributeTargets.Assembly,
		AllowMultiple=true
		)]
	class CppInlineNamespaceAttribute : Attribute {
		public CppInlineNamespaceAttribute(string _) {}
	}
	
} // namespace vc.cppcli.attributes.n

namespace vc.cppcli.attributes.o
{
	[System.AttributeUsage(
		AttributeTargets.Assembly,
		AllowMultiple=true
		)]
	class CppInlineNamespaceAttribute : Attribute {
		public CppInlineNamespaceAttribute(string _) {}
	}
	
} // namespace vc.cppcli.attributes.o

namespace vc.cppcli.attributes.k
{
	[System.AttributeUsage(
		AttributeTargets.Assembly,
		AllowMultiple=true
		)]
	class CppInlineNamespaceAttribute : Attribute {
		/// <summary>
		/// Same empty constructor as the six above.
		/// </summary>
		public CppInlineNamespaceAttribute(string _) {}
	}
	
} // namespace vc.cppcli.attributes.k
