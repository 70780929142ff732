/*
 * Checks the COM event contract by reflection. For each event of ICOMMailbox and ICOMConverter,
 * the matching sink interface must have a method of the same name whose parameter types equal
 * those of the event delegate's Invoke method. The DispIds of all sink methods taken together must
 * be exactly 1 to 11.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Ch.Ralrofen.Mediport.COM;
using Xunit;

namespace Ch.Ralrofen.Tests
{
	public class COMContractTests
	{
		[Theory]
		[InlineData(typeof(ICOMMailbox), typeof(ICOMMailboxEvents))]
		[InlineData(typeof(ICOMConverter), typeof(ICOMConverterEvents))]
		public void EachEventHasASinkMethodOfItsName(Type source, Type sink)
		{
			foreach (EventInfo e in source.GetEvents())
			{
				MethodInfo method = sink.GetMethod(e.Name);
				Assert.NotNull(method);
				Assert.Equal(e.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => p.ParameterType), method.GetParameters().Select(p => p.ParameterType));
			}
		}

		[Fact]
		public void TheSinkDispIdsAreOneToElevenEachOnce()
		{
			// The ids are sorted before they are compared with the range, so a repeated id or a
			// gap fails the test.
			int[] ids = typeof(ICOMMailboxEvents).GetMethods().Concat(typeof(ICOMConverterEvents).GetMethods())
				.Select(m => m.GetCustomAttribute<DispIdAttribute>().Value).OrderBy(id => id).ToArray();
			Assert.Equal(Enumerable.Range(1, 11), ids);
		}
	}
}
