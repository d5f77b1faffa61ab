/*
 * Root is a DataContainer over Data.Root, and Root.Data.packages reads through it.
 */
using Data;
using UnityEngine;

public class Root : DataContainer<Data.Root>
{
}
