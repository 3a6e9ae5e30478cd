/*
 * Resource subclass with no behaviour of its own.
 */
using UnityEngine;

public class ExtraBox : Resource
{

}
