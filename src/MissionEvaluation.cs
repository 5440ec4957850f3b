/*
 * Empty component that DisplayMissionEvaluation requires before showing results.
 */
using UnityEngine;

public class MissionEvaluation : MonoBehaviour
{
}
