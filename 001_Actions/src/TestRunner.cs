/*
 * Empty class with only a parameterless constructor and no behaviour.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestRunner
{
	public TestRunner()
	{
	}
}
