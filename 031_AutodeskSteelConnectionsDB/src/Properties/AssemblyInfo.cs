using System.Runtime.CompilerServices;

// The user interface add-in and the tests reach the database add-in's internal classes.
[assembly: InternalsVisibleTo("Autodesk.SteelConnectionsUI")]
[assembly: InternalsVisibleTo("Tests")]
