namespace UnityEngine { }
