using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;
using System.Resources;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("Autodesk UI Components")]
[assembly: AssemblyDescription("Autodesk UI Components")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Autodesk")]
[assembly: AssemblyProduct("Autodesk UI Components")]
[assembly: AssemblyCopyright("Copyright © Autodesk 2001-2009. All rights reserved. ")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]		

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("f89cc312-86b9-49da-a2fe-f93b309de028")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
// You can specify all the values or you can default the Revision and Build Numbers 
// by using the '*' as shown below:
[assembly: AssemblyVersion("2.1.0.0")]
[assembly: AssemblyFileVersion("2.1.0.0")]
[assembly: NeutralResourcesLanguageAttribute("en-US")] //The style information is defined in a theme which derives from Generic.xaml. The satellite assemblies contain only localized text. If you specify a satellite assembly using AssemblyCulture, you are indicating to the loader that the satellite assembly contains the compiled form of XAML resources.

[assembly: ThemeInfo(
	ResourceDictionaryLocation.None, //where theme specific resource dictionaries are located (used if resource dictionary is NOT found in the page/DLL)
	ResourceDictionaryLocation.SourceAssembly //where the generic resource dictionary is located (used if resource dictionary is NOT found in the page/DLL
)]
