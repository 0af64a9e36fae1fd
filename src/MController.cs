using QFramework;
using UnityEngine;

namespace DorlaRia.Core
{
    /// <summary>The base of the app's controllers: it reaches models and sends commands.</summary>
    public abstract class MController : MonoBehaviour, IController { }
}
