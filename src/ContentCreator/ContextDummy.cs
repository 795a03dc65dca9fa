/*
 * Wraps the GameObject in a Context, using the GameObject's name as its transform ID.
 */
using WelveRa.DataModel;
using UnityEngine;
using BelvoTo.Creator;


namespace ContentCreator {
    public class ContextDummy : CreatorComponent, IContext, ITransformID {
        public string GetTransformID() {
            return gameObject.name;
        }
        public Context ToContext() {
            return new Context(GetTransformID());
        }
    }
}
