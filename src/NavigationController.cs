/*
 * Empty MonoBehaviour base that menu navigation controllers, such as the main-menu one, derive
 * from.
 */
using UnityEngine;

public class NavigationController : MonoBehaviour
{
}
