// Stand-in for the Kino AnalogGlitch image effect: a component that is switched on and off; nothing is drawn.
using UnityEngine;

namespace Kino
{
    public class AnalogGlitch : MonoBehaviour { }
}
