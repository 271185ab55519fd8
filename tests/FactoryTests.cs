/*
 * Exercises the two product factories: a fixed one keyed only by the product interface, and a
 * parametrized one keyed by the product interface plus the type of the argument handed to the
 * creator. Each test takes one factory through create, register, duplicate registration, replace
 * and unregister in that order. Each assertion depends on the registration state left by the step
 * before it.
 */
using System;
using Microsoft.UltraCam.Core.Managed.Factory;
using Xunit;

namespace ManagedCore.Tests
{
    public class FactoryTests
    {
        /// <summary>
        /// Product interface used as the registration key in both tests; Shape carries its name so
        /// the result of each creator can be told apart.
        /// </summary>
        public interface IShape
        {
            string Name { get; }
        }

        private class Shape : IShape
        {
            public Shape(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }
        }

        [Fact]
        public void FixedFactoryCreatesRegisteredProducts()
        {
            var factory = new FixedProductFactory();
            // Creating before any registration throws ArgumentException rather than returning
            // null.
            Assert.Throws<ArgumentException>(() => factory.Create<IShape>());
            factory.RegisterProductCreator<IShape>(() => new Shape("circle"));
            Assert.Equal("circle", factory.Create<IShape>().Name);
            // A second registration for the same product throws, so a creator is swapped with
            // ReplaceProductCreator instead.
            Assert.Throws<ArgumentException>(() => factory.RegisterProductCreator<IShape>(() => new Shape("square")));
            factory.ReplaceProductCreator<IShape>(() => new Shape("square"));
            Assert.Equal("square", factory.Create<IShape>().Name);
            factory.UnregisterProductCreator<IShape>();
            // After unregistering, GetCreator returns null rather than throwing, unlike Create at
            // the start.
            Assert.Null(factory.GetCreator<IShape>());
        }

        [Fact]
        public void ParametrizedFactoryKeysByProductAndChoice()
        {
            var factory = new ParametrizedProductFactory();
            // The int and string creators for IShape coexist because the key includes the argument
            // type, so 4 yields "4 corners" and "star" yields "star".
            factory.RegisterProductCreator<IShape, int>(corners => new Shape(corners + " corners"));
            factory.RegisterProductCreator<IShape, string>(name => new Shape(name));
            Assert.Equal("4 corners", factory.Create<IShape, int>(4).Name);
            Assert.Equal("star", factory.Create<IShape, string>("star").Name);
            Assert.Throws<ArgumentException>(() => factory.RegisterProductCreator<IShape, int>(corners => null));
            // No creator is registered for IShape with a double argument, so Create throws even
            // though IShape has other creators.
            Assert.Throws<ArgumentException>(() => factory.Create<IShape, double>(1.0));
            factory.ReplaceProductCreator<IShape, int>(corners => new Shape("polygon"));
            Assert.Equal("polygon", factory.Create<IShape, int>(3).Name);
            factory.UnregisterProductCreator<IShape, string>();
            // Unregistering the string creator leaves the int creator in place; only the string
            // key is gone.
            Assert.Throws<ArgumentException>(() => factory.Create<IShape, string>("star"));
        }
    }
}
