using Solnelix.Saving;
using System.Collections.Generic;
using UnityEngine;

[GameSave]
public class Section : MonoBehaviour
{
    private static List<Section> sections = new List<Section>();
    private List<Room> sectionRooms = new List<Room>();
    private List<Door> sectionDoors = new List<Door>();

    private void Awake()
    {
        // Each Section drops destroyed sections from the shared list in Awake, so the list
        // ends up holding only sections that are still alive.
        sections.RemoveAll(s => s == null);
    }

    private void Start()
    {
        sections.Add(this);
        var componentsInChildren = GetComponentsInChildren<Room>();
        foreach (var r in componentsInChildren)
        {
            sectionRooms.Add(r);
        }
    }

    public List<Room> SectionRooms
    {
        get
        {
            return this.sectionRooms;
        }
    }

    public List<Door> SectionDoors
    {
        get
        {
            return this.sectionDoors;
        }
    }

    public static List<Section> Sections
    {
        get
        {
            return Section.sections;
        }
    }

    public void AddDoor(Door _door)
    {
        this.sectionDoors.Add(_door);
    }
}
