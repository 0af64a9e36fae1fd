// Stand-in for QFramework, which no registry here serves: only the members that this project calls.
using System;
using System.Collections.Generic;

namespace QFramework
{
    public interface IController { }
    public interface ICommand : IController { void Execute(); }
    public static class ControllerExtensions
    {
        private static readonly Dictionary<Type,object> models=new();
        /// <summary>Hands out one shared instance of each model type, made when first asked for.</summary>
        public static T GetModel<T>(this IController self)where T:new()=>(T)(models.TryGetValue(typeof(T),out var m)?m:models[typeof(T)]=new T());
        public static void SendCommand(this IController self,ICommand command)=>command.Execute();
    }
}
