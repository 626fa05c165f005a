/*
 * Empty base for managers, combining Base's accessors and messaging helpers with IManager.
 */
using UnityEngine;

public class Manager : Base, IManager
{
}
