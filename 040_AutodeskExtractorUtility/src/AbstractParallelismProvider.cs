/*
 * Tells whether an export format should run in parallel and how wide: it is enabled only when an
 * export type is given and the index enables that format.
 */
namespace Autodesk.ExtractorUtility
{
    public abstract class AbstractParallelismProvider : IParallelismProvider
    {
        protected readonly IndexJson Index;
        protected readonly string ExportToType;

        protected AbstractParallelismProvider(IndexJson index, string exportToType)
        {
            // A null index is replaced by an empty one, so IsEnabled never dereferences null.
            Index = index ?? new IndexJson();
            ExportToType = exportToType;
        }

        public virtual bool IsEnabled
        {
            get
            {
                return !string.IsNullOrEmpty(ExportToType) && Index.IsExportFormatEnabled(ExportToType);
            }
        }

        public virtual int Parallelism { get { return Config.MaxParallelism; } }
    }
}
