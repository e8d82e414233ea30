/*
 * Holds tasks that Start starts in list order; once Stop is called, the flag stays cleared for
 * this instance and no later task is started.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WELRITO.ParamControls.Helpers
{
    public class TaskManager
    {
        public List<Task> Tasks { get; private set; }

        public TaskManager()
        {
            Tasks = new List<Task>();
        }        

        bool isContinue = true;
        public void Start()
        {
            for (int i = 0; i < Tasks.Count; i++)
            {
                if (!isContinue) break;
                Tasks[i].Start();
            }            
        }

        public void Stop()
        {
            isContinue = false;
        }



    }
}
