/*
 * Lets an EventSystem run several input modules at once instead of one. Modules on this object
 * start out inactive. Each Update promotes inactive ones that are active, supported and ask to
 * activate, then demotes active ones whose component went inactive, then updates and processes
 * every active module. Nothing runs while another EventSystem is current or while paused, and on
 * desktop platforms pausing follows application focus.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;


public class MultiModuleEventSystem : EventSystem
{
    private List<BaseInputModule>   activeInputModules      = new List<BaseInputModule>();
    private List<BaseInputModule>   inactiveInputModules    = new List<BaseInputModule>();
    private bool                    m_Paused = false;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Fills the inactive list with every BaseInputModule on this GameObject; Update promotes
        // them later.
        GetComponents(inactiveInputModules);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Deactivates the running modules before both lists are cleared; the next OnEnable
        // rebuilds them.
        foreach(var module in activeInputModules)
        {
            module.DeactivateModule();
        }

        activeInputModules.Clear();
        inactiveInputModules.Clear();
    }

    protected override void Update()
    {
        if (current != this || m_Paused)
        {
            return;
        }

        // Iterates backwards so RemoveAt does not skip the following element.
        for (int i = inactiveInputModules.Count - 1; i >= 0; --i)
        {
            var module = inactiveInputModules[i];
            if (module.IsActive() && module.IsModuleSupported() && module.ShouldActivateModule())
            {
                module.ActivateModule();
                // move module from inactive to active
                inactiveInputModules.RemoveAt(i);
                activeInputModules.Add(module);
            }
        }

        for (int i = activeInputModules.Count - 1; i >= 0; --i)
        {
            var module = activeInputModules[i];
            if (!module.IsActive())
            {
                module.DeactivateModule();
                // move module from active to inactive
                activeInputModules.RemoveAt(i);
                inactiveInputModules.Add(module);
            }
        }

        // multiple active modules
        foreach(var module in activeInputModules)
        {
            module.UpdateModule();
            module.Process();
        }
    }

    protected override void OnApplicationFocus(bool hasFocus)
    {
        base.OnApplicationFocus(hasFocus);

		// On other platforms, losing focus never pauses input.
		if(SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX || SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows ||
			SystemInfo.operatingSystemFamily == OperatingSystemFamily.Linux)
		{
			m_Paused = !hasFocus;
		}
    }
}
