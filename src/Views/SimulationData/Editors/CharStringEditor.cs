/*
 * A DevExpress TextEdit subclass that adds no members of its own.
 */
using DevExpress.Xpf.Editors;

namespace DaldeDor.UI.Views.SimulationData.Editors;

public class CharStringEditor : TextEdit
{
    
}
