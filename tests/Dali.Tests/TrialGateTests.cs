/*
 * Checks which DataManager entry points need a trial. Without one, the provider-only constructor,
 * the connection-string constructor and SetDefaultDataManager throw TrialEditionLimitException,
 * while the IDbConnection constructor still builds, even when given null.
 */
using System.Data;
using Lornerel.Dali;
using Xunit;

namespace Lornerel.Dali.Tests
{
	public class TrialGateTests
	{
		[Fact]
		public void GatedConstructorsThrowWithoutTrial()
		{
			Assert.Throws<TrialEditionLimitException>(() => new DataManager(new DsDaliProvider(new DataSet())));
			Assert.Throws<TrialEditionLimitException>(() => new DataManager(new DsDaliProvider(new DataSet()), "Data Source=x"));
			Assert.Throws<TrialEditionLimitException>(() => DataManager.SetDefaultDataManager(new DsDaliProvider(new DataSet()), "Data Source=x"));
			Assert.NotNull(new DataManager(new DsDaliProvider(new DataSet()), (IDbConnection)null));
		}
	}
}
