/*
 * Groups developer option objects into a pair of named containers created under given left and
 * right parents. IsVisible shows or hides both containers together, and a new category starts
 * hidden. Objects are attached with AddLeft or AddRight. RepositionOptions then stacks each side
 * vertically, centred on its container.
 */
using UnityEngine;
using System.Collections.Generic;

public class DevOptionCategory
{
    private bool isVisible;
    private GameObject myLeftContainer;
    private GameObject myRightContainer;
    private List<GameObject> leftObjects;
    private List<GameObject> rightObjects;

    public DevOptionCategory(GameObject leftContainer, GameObject rightContainer, string categoryName)
    {
        myLeftContainer = new GameObject(categoryName + " (LEFT)");
        myLeftContainer.transform.parent = leftContainer.transform;
        myLeftContainer.transform.localPosition = StaticDefinition.Vector3Zero;

        myRightContainer = new GameObject(categoryName + " (RIGHT)");
        myRightContainer.transform.parent = rightContainer.transform;
        myRightContainer.transform.localPosition = StaticDefinition.Vector3Zero;

        // Goes through the setter so both containers are deactivated too; this needs both
        // containers created first.
        IsVisible = false;

        leftObjects = new List<GameObject>();
        rightObjects = new List<GameObject>();
    }

    public bool IsVisible
    {
        get { return isVisible; }
        set
        {
            isVisible = value;
            myLeftContainer.SetActive(value);
            myRightContainer.SetActive(value);
        }
    }

    public GameObject GetLeftContainer()
    {
        return myLeftContainer;
    }

    public GameObject GetRightContainer()
    {
        return myRightContainer;
    }

    public void AddLeft(GameObject obj)
    {
        obj.transform.parent = myLeftContainer.transform;
        leftObjects.Add(obj);
    }

    public void AddRight(GameObject obj)
    {
        obj.transform.parent = myRightContainer.transform;
        rightObjects.Add(obj);
    }

    public void RepositionOptions(float leftHeight, float rightHeight)
    {
        for (int i = 0; i < leftObjects.Count; i++)
        {
            GameObject item = leftObjects[i];
            // y is half the count minus the index, times the height, e.g. 4 items of height 1 sit
            // at 2, 1, 0 and -1, with the first added on top.
            item.transform.localPosition = new Vector3((0), (leftObjects.Count / 2.0f - i) * leftHeight, 0);
        }

        for (int i = 0; i < rightObjects.Count; i++)
        {
            GameObject item = rightObjects[i];
            item.transform.localPosition = new Vector3((0), (rightObjects.Count / 2.0f - i) * rightHeight, 0);
        }
    }

    public float CountLeftOptions()
    {
        // Count of left-side objects, returned as a float.
        return leftObjects.Count;
    }
}
