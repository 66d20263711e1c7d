/*
 * Supplies a typed placeholder method that throws whenever it actually runs.
 */
using System;

namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    public static class Argument
    {
        public static T Of<T>()
        {
            throw new InvalidOperationException("This method is not meant to be executed");
        }
    }
}
