namespace TelviVo.DataModel.TransferObjects
{
	/// <summary>
	/// Same shape as the assessment e-mail request, keyed by a survey instance id. It adds a
	/// ConditionCalculation flag.
	/// </summary>
	public class EmailInstanceDTO
	{
		/// <summary>
		/// Unique identifier of the Survey Instance.
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Indicator to phone to indicate whether to send an email with a PDF attachment. 
		/// </summary>    
		public bool EmailPDF { get; set; }

		/// <summary>
		/// Indicator to phone to indicate whether to send an email with an XLS attachment.
		/// </summary>    
		public bool EmailXLS { get; set; }

		/// <summary>
		/// Name of the person taking the survey. 
		/// </summary>    
		public string Name { get; set; }

		/// <summary>
		/// Subject of the email.
		/// </summary>    
		public string Subject { get; set; }

		/// <summary>
		/// Recipients of the email.
		/// </summary>    
		public string Recipients { get; set; }

		/// <summary>
		/// Content of the email. 
		/// </summary>    
		public string Body { get; set; }

		/// <summary>
		/// Indicator to phone to include Scores in the phone app views. 
		/// </summary>    
		public bool Scores { get; set; }

		/// <summary>
		/// Indicator to phone to include Images in the phone app views.
		/// </summary>    
		public bool Images { get; set; }

		/// <summary>
		/// Unlike the other flags, this one has no counterpart in the assessment request.
		/// </summary>
		public bool ConditionCalculation { get; set; }
	}
}
