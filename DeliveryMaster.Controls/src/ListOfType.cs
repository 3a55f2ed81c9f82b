/*
 * Gives a list of Type values its own class name. ToolBarImage uses it for ChildTypes.
 */
using System;
using System.Collections.Generic;

namespace DeliveryMaster.Controls
{
    public class ListOfType : List<Type>
    {
    }
}
