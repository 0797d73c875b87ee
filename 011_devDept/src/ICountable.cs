internal interface ICountable
{
	int Count();
}
