using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Autodesk.Revit.DB;


namespace PropertyTesting
{
   /// <summary>
   /// A property that we expect to remain true within the Revit source base over time.
   ///
   /// If we can automatically and cheaply confirm that the property holds when we are working on a branch,
   /// then we hope we have a chance to reduce hard-to-find bugs,
   /// in which we have temporarily violated some invariant.
   /// </summary>
   public interface IProperty
   {
      /// <summary>
      /// SetUp and Run both receive the document the property is checked against.
      /// </summary>
      abstract void SetUp(Document doc);

      abstract IEnumerable<string> Run(Document doc);

      [DisallowNull]
      string Why { get; init; }

      // Is anyone interested in encouraging us to fix this to this property to pass?
      // e.g. the issue number in JIRA.
      [AllowNull]
      string TODO { get; init; }
    }
}
