namespace TelviVo.DataModel.TransferObjects
{
	/// <summary>
	/// E-mail request for an assessment instance. The flags select which attachments are sent and
	/// which content is included.
	/// </summary>
	public class EmailAssessmentInstanceDTO
	{
		/// <summary>
		/// Unique identifier of the Assessment Instance.
		/// </summary>
		public int AssessmentInstanceId { get; set; }

		/// <summary>
		/// Indicator to phone to indicate whether to send an email with a PDF attachment. 
		/// </summary>    
		public bool EmailPDF { get; set; }

		/// <summary>
		/// Indicator to phone to indicate whether to send an email with an XLS attachment.
		/// </summary>    
		public bool EmailXLS { get; set; }

		/// <summary>
		/// Name of the person taking the assessment. 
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
	}
}
