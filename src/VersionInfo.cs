using System.Reflection;

// Custom assembly information: company, copyright, version details etc

[assembly: AssemblyCompany( "MELVANIA, LLC" )]
[assembly: AssemblyProduct( "CaldaVan" )]
[assembly: AssemblyCopyright( "Copyright © 2018 MELVANIA, LLC. All rights reserved." )]
[assembly: AssemblyTrademark( "" )]
[assembly: AssemblyCulture( "" )]

//
// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion( "4.0.32.0" )]
[assembly: AssemblyFileVersion( "4.0.32.3" )]
