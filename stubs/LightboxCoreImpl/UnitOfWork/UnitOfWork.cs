// Stand-in for the viewer core implementation: a unit of work on a project's repositories. It reads them from the
// storage when the engine does not hold them yet; Commit writes them back, and Cancel (or leaving it uncommitted) puts
// back what they held when it began.
using System;
using LightboxCore;
using LightboxCore.Repository;
using Newtonsoft.Json;

namespace LightboxCoreImpl.UnitOfWork
{
    public class UnitOfWork : IDisposable
    {
        private readonly string m_projectId;
        private readonly IRepositoryStorage m_storage;
        private readonly string m_before;
        private bool m_done;

        public UnitOfWork(string projectId, IRepositoryStorage storage)
        {
            m_projectId = projectId;
            m_storage = storage;
            var stored = Engine.IsLoaded(projectId) ? null : storage?.Read(projectId);
            if (stored != null)
            {
                Engine.SetProject(projectId, JsonConvert.DeserializeObject<ProjectData>(stored));
            }
            m_before = JsonConvert.SerializeObject(Engine.Project(projectId));
        }

        public void Commit()
        {
            m_storage?.Write(m_projectId, JsonConvert.SerializeObject(Engine.Project(m_projectId)));
            m_done = true;
        }

        public void Cancel()
        {
            Engine.SetProject(m_projectId, JsonConvert.DeserializeObject<ProjectData>(m_before));
            m_done = true;
        }

        public void Dispose()
        {
            if (!m_done)
            {
                Cancel();
            }
        }
    }
}
