/*
 * A serializable, named list of meshes. The copy constructor makes a new list that shares the same
 * Mesh objects, keeps the default Nickname, and gives an empty list for a null copy.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MeshAnimatorSkin
{
	public List<Mesh> Meshes = new List<Mesh>();
	public string Nickname = "Unnamed Skin";

	public MeshAnimatorSkin()
	{
		Meshes = new List<Mesh>();
	}

	public MeshAnimatorSkin( string name )
	{
		Nickname = name;
		Meshes = new List<Mesh>();
	}

	public MeshAnimatorSkin( MeshAnimatorSkin copy )
	{
		if (copy == null)
		{
			Meshes = new List<Mesh>();
		}
		else
		{
			Meshes = new List<Mesh>( copy.Meshes );
		}
	}
}
