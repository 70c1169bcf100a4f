/*
 * Keeps every constructed ModuleObject in a static registry keyed by an id from a static counter,
 * and gives each one a world matrix and a list of modules. Removal is deferred: setting Remove
 * queues the id, and RemoveObjects later deinitialises and unregisters each queued object in one
 * pass. Init and Deinit forward to the modules in list order, and Deinit also empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace MyFramework
{
    public class ModuleObject
    {
        /// <summary>
        /// Last id handed out; the constructor pre-increments it, so the first id is 1 and -1 or 0
        /// never name a registered object.
        /// </summary>
        static int ID = 0;
        static Dictionary<int, ModuleObject> list = new Dictionary<int, ModuleObject>(512);
        static List<int> forRemoval = new List<int>(512);
        bool remove = false;

        public static void RemoveAllObjects()
        {
            // Every object is deinitialised before the registry is cleared, and the queue is
            // emptied too so queued ids are not processed again.
            foreach (ModuleObject obj in list.Values)
                obj.Deinit();
            list.Clear();
            forRemoval.Clear();
        }

        public static void RemoveObjects()
        {
            if (forRemoval.Count > 0)
            {
                ModuleObject obj;
                foreach (int id in forRemoval)
                {
                    obj = GetObject(id);
                    if (obj != null)
                    {
                        obj.Deinit();
                        list.Remove(id);
                    }
                }
                forRemoval.Clear();
            }
        }
        
        public static ModuleObject GetObject(int id)
        {
            // Negative ids and ids not in the registry both give null.
            if (id >= 0)
            {
                ModuleObject o = null;
                if (list.TryGetValue(id, out o))
                    return o;
            }
            return null;
        }

        List<Module> modules = new List<Module>(8);
                
        Matrix world = Matrix.Identity;
        int id = -1;

        public ModuleObject()
        {
            id = ++ID;
            list.Add(id, this);
        }

        public int Id
        {
            get { return id; }
        }

        public bool Remove
        {
            get { return remove; }
            set
            {
                remove = value;
                // The Contains check keeps the queue free of duplicates, so setting true twice
                // queues one removal; setting false takes the id back out.
                if (remove && !forRemoval.Contains(id))
                    forRemoval.Add(id);
                else if (!remove)
                    forRemoval.Remove(id);
            }
        }

        public Matrix World
        {
            get { return world; }
            set { world = value; }
        }

        public List<Module> Modules
        {
            get { return modules; }
        }        

        public void Init()
        {
            foreach (Module module in modules)
                module.Init();
        }

        public void Deinit()
        {
            foreach (Module module in modules)
                module.Deinit();
            modules.Clear();
        }
    }
}
