using UnityEngine;

/// <summary>
/// Shows or hides the listed objects and components by whether the level whose id matches this
/// component's id is unlocked; DEV builds always enable them.
/// </summary>
public class SaveLoadEnabler : SaveLoadComponent
{
	public GameObject[] objects;
	public Component[] components;
	
	public override void OnLoadData(SavedGameData data)
	{
		switch (type)
        {
			case SaveLoadComponent.DataType.Level:
				{
					// If no saved level matches the id, nothing is changed and the scene keeps its
					// authored state.
					for (int i = 0; i < data.levels.Length; i++)
					{
						if (id == data.levels[i].id)
						{
							ProcessObjects(data.levels[i].unlocked || GameManager.BuildMode == BuildMode.DEV);
							ProcessComponents(data.levels[i].unlocked || GameManager.BuildMode == BuildMode.DEV);

							break;
						}
					}

					break;
				}
        }
	}

	private void ProcessObjects(bool enable)
    {
		if (objects != null)
		{
			for (int k = 0; k < objects.Length; k++)
			{
				//If the object is active, and should not be, deactivate it
				if(objects[k].activeSelf)
                {
					if (!enable)
						objects[k].SetActive(false);
				}
				//If the object is not active, and should be, activate it
				else
                {
					if (enable)
						objects[k].SetActive(true);
				}
			}
		}
	}
	private void ProcessComponents(bool enable)
    {
		if (components != null)
		{
			for (int k = 0; k < components.Length; k++)
			{
				//Returning the parent type
				System.Type baseType = components[k].GetType().BaseType;

				// Animator is tested with "is" first; every other Behaviour (a light, an audio source,
				// any script) is tested with "is" below, because its direct base may be none of these.
				if(components[k] is Animator)
                {
					Animator comp = (components[k] as Animator);
					if (comp.enabled)
					{
						if (!enable)
							comp.enabled = false;
					}
					else
					{
						if (enable)
							comp.enabled = true;
					}
				}
				else if(baseType == typeof(Collider))
				{
					Collider comp = (components[k] as Collider);
					if (comp.enabled)
					{
						if (!enable)
							comp.enabled = false;
					}
					else
					{
						if (enable)
							comp.enabled = true;
					}
				}
				else if (components[k] is Behaviour)
				{
					Behaviour comp = (components[k] as Behaviour);
					if (comp.enabled)
					{
						if (!enable)
							comp.enabled = false;
					}
					else
					{
						if (enable)
							comp.enabled = true;
					}
				}
				else if (baseType == typeof(Renderer))
				{
					Renderer comp = (components[k] as Renderer);
					if (comp.enabled)
					{
						if (!enable)
							comp.enabled = false;
					}
					else
					{
						if (enable)
							comp.enabled = true;
					}
				}
				else if (baseType == typeof(UnityEngine.UI.Selectable))
				{
					UnityEngine.UI.Selectable comp = (components[k] as UnityEngine.UI.Selectable);
					if (comp.enabled)
					{
						if (!enable)
							comp.enabled = false;
					}
					else
					{
						if (enable)
							comp.enabled = true;
					}
				}
			}
		}
	}
	
	
}
