/// <summary>
/// Plain integer count of connected work items; Up and Down change it by one.
/// </summary>
public class AsyncSemaphore
{
	int m_counter;

	public AsyncSemaphore()
	{
	}

	public int Counter
	{
		get
		{
			return m_counter;
		}
		set
		{
			m_counter = value;
		}
	}

	public void Up()
	{
		++Counter;
	}

	public void Down()
	{
		--Counter;
	}
}
